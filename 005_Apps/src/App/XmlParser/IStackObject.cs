/*
 * Describes the items held on an expression stack: each has a symbol and a kind, operands add a
 * numeric value, and operators add a priority, an argument count and a function that evaluates
 * them.
 */
using System;

namespace App.XmlParser
{
    public enum StackObjectType
    {
        Operator = 0,
        Operand,
        GroupOperator
    }
    interface IStackObject
    {
        String Symbol { get; set; }
        StackObjectType Type { get; set; }
    }

    interface IOperand : IStackObject
    {
        
        double Value { get; set; }
    }

    interface IOperator : IStackObject
    {
        int Priority { get; set; }
        MathFun MathFun { get; set; }
        int ParamCount { get; set; }
        bool IsFun { get; set; }
    }

    public delegate double MathFun(params double[] args);
}
