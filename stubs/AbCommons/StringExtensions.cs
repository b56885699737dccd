// Stand-in for the maker's AbCommons library (not in this tree): named placeholders in a text.
using System;
using System.Linq.Expressions;

namespace AbCommons.Helper
{
    public static class StringExtensions
    {
        /// <summary>
        /// Each lambda's parameter name is a placeholder and its result the value:
        /// "{Name} ({Mode})".Format(Name => "Plan", Mode => "Express") gives "Plan (Express)".
        /// </summary>
        public static string Format(this string template, params Expression<Func<object, object>>[] values)
        {
            if (template == null)
            {
                return null;
            }

            foreach (var value in values)
            {
                var name = value.Parameters[0].Name;
                template = template.Replace("{" + name + "}", Convert.ToString(value.Compile()(name)));
            }

            return template;
        }
    }
}
