using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes
{
    /// <summary>
    /// The key under which a data class is stored and reported.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataClassKeyAttribute : Attribute
    {
        public DataClassKeyAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; }

        /// <summary>
        /// The key of the given data class type.
        /// </summary>
        public static string Of(Type dataClassType)
        {
            return ((DataClassKeyAttribute)GetCustomAttribute(dataClassType, typeof(DataClassKeyAttribute))).Key;
        }
    }
}
