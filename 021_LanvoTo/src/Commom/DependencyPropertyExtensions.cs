/*
 * Finds a dependency property by the name of its public static field, such as "TextProperty", on
 * an object's runtime type. When that type does not declare the field, it climbs to the base
 * types, and it returns null if no type in the chain has one.
 */
using System;
using System.Reflection;
using System.Windows;

namespace LanvoTo.Commom
{

    public static class DependencyPropertyExtensions
{
    public static DependencyProperty GetDependencyProperty<T>(this T source, string dpName) where T:class 
    {
        return GetDependencyProperty(source.GetType(), dpName);        
    }

    private static DependencyProperty GetDependencyProperty(Type type, string name)
    {

        while (true)
        {
            var finf = type.GetField(name, BindingFlags.Static | BindingFlags.Public);
            DependencyProperty p = finf!=null?(DependencyProperty)finf.GetValue(null):null;

            if (p != null) return p;

            if (type.BaseType == null) return null;

            type = type.BaseType;
        }
    }
}
}
