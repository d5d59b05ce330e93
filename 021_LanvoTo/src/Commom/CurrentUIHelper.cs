/*
 * Holds a single CurrentUIHelper created in the static constructor; the private constructor leaves
 * Instance as the only way to reach it.
 */
using System.Windows;

namespace LanvoTo.Commom
{
    public class CurrentUIHelper:DependencyObject
    {
        private static readonly CurrentUIHelper instance;
        private CurrentUIHelper()
        {
        }

        static CurrentUIHelper()
        {
            instance = new CurrentUIHelper();

        }

        public static CurrentUIHelper Instance => instance;
    }
    
}
