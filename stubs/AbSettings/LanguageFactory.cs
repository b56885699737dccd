// Stand-in for the maker's AbSettings library (not in this tree): fills the texts of a language class; there are no translation files here, so each text is its DefaultValue.
using System;
using System.ComponentModel;
using System.Reflection;

namespace AbSettings
{
    public static class LanguageFactory
    {
        /// <summary>
        /// Sets every public text property of instance to its DefaultValue. The texts' keys are
        /// prefix plus property name; no translation here uses them.
        /// </summary>
        public static void FillInstance(Type type, object instance, string prefix)
        {
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var defaultValue = property.GetCustomAttribute<DefaultValueAttribute>();
                if (defaultValue != null && property.CanWrite)
                    property.SetValue(instance, defaultValue.Value);
            }
        }
    }

    /// <summary>
    /// The German text of a property; only the DefaultValue is used here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GermanAttribute : Attribute
    {
        public GermanAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
