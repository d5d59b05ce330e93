/*
 * Declares a trigger contract: fire with an argument or refire, test a property name, list
 * setters.
 */
using System.Collections.Generic;

namespace Apps.XmlParser.ParamTab
{
    public interface ITrigger
    {
        void ReOnTrigger();

        void OnTrigger(object obj);

        bool CheckProperty(string proName);

         System.Collections.Generic.List<object> GetSetters();
    }
}
