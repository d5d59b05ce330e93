/*
 * Maps the nested EnumValueType, CommandType and Pattern enums to and from their string forms
 * using switch statements. Parsing accepts a short form or the member name, such as "int" or
 * "intType", and matches case-sensitively. Any other input, null included, falls back to a fixed
 * default, so parsing never throws.
 */
namespace Frontend.Base.Utility
{
    public class Resource
    {
        public const string CONTROLLER_FILTER = "controllercommands";
        public enum CommandType
        {
            ParameterConfiguration,

            ParameterReset,
        }

        /// <summary>
        /// A value outside the three listed members, such as an integer 5 cast to the enum, returns
        /// an empty string.
        /// </summary>
        public static string EnumValueTypeConvertsToString(EnumValueType enumValueType)
        {
            string val = string.Empty;
            switch (enumValueType)
            {
                case EnumValueType.stringType:
                    val = "string";
                    break;

                case EnumValueType.intType:
                    val = "int";
                    break;

                case EnumValueType.floatType:
                    val = "float";
                    break;
            }

            return val;
        }

        /// <summary>
        /// Unknown strings, including null, return stringType. "Int" fails the case-sensitive match
        /// and also gives stringType.
        /// </summary>
        public static EnumValueType StringToEnumValueTypeConverts(string enumValueType)
        {
            EnumValueType val = EnumValueType.stringType;
            switch (enumValueType)
            {
                case "string":
                case "stringType":
                    val = EnumValueType.stringType;
                    break;

                case "int":
                case "intType":
                    val = EnumValueType.intType;
                    break;

                case "float":
                case "floatType":
                    val = EnumValueType.floatType;
                    break;
            }

            return val;
        }

        public static string CommandTypeConvertsToString(CommandType enumValueType)
        {
            string val = string.Empty;
            switch (enumValueType)
            {
                case CommandType.ParameterConfiguration:
                    val = "ParameterConfiguration";
                    break;

                case CommandType.ParameterReset:
                    val = "ParameterReset";
                    break;
            }

            return val;
        }

        /// <summary>
        /// Any string other than the two exact member names returns ParameterConfiguration.
        /// </summary>
        public static CommandType StringToCommandTypeConverts(string commandType)
        {
            CommandType val = CommandType.ParameterConfiguration;
            switch (commandType)
            {
                case "ParameterConfiguration":
                    val = CommandType.ParameterConfiguration;
                    break;

                case "ParameterReset":
                    val = CommandType.ParameterReset;
                    break;
            }

            return val;
        }

        /// <summary>
        /// Integer input is listed as "intT" or "intType", not "int". Because the default is also
        /// intType, "int" and every other unmatched string still give intType. Only "float" and
        /// "floatType" give floatType.
        /// </summary>
        public static Pattern StringToPatternTypeConverts(string patternType)
        {
            Pattern val = Pattern.intType;
            switch (patternType)
            {

                case "intT":
                case "intType":
                    val = Pattern.intType;
                    break;

                case "float":
                case "floatType":
                    val = Pattern.floatType;
                    break;
            }

            return val;
        }
        public enum EnumValueType
        {
            stringType = 0,

            intType = 1,

            floatType = 2,
        }
        public enum Pattern
        {
            intType,

            floatType
        }
    }
}
