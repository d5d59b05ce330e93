using System;
using Dorderix.Util;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// Creates the operation a setter names: the IOperation class of that name in this namespace,
    /// in any loaded assembly, built with the setter's TargetName. An unknown name leaves the
    /// setter without operation.
    /// </summary>
    public static class OperationManager
    {
        public static void CreatInstanceBySetter(Setter setter)
        {
            if (setter == null || string.IsNullOrEmpty(setter.OperationName))
                return;
            Type type = ActivatorWrap.TypeTable[typeof(OperationManager).Namespace + "." + setter.OperationName] as Type;
            if (type == null || !typeof(IOperation).IsAssignableFrom(type))
                return;
            IOperation operation;
            if (type.GetConstructor(new[] { typeof(string) }) != null)
                operation = (IOperation)Activator.CreateInstance(type, setter.TargetName);
            else
                operation = (IOperation)Activator.CreateInstance(type);
            operation.Executor = setter;
            setter.Operation = operation;
        }
    }
}
