using System;
using System.Linq.Expressions;
using System.Reflection;

namespace CyvaVan.Common.Shared.Utils
{
    public static class ReflectionUtil
    {
        /// <summary>
        /// The property a member expression such as <c>s =&gt; s.Name</c> reads, so callers can take
        /// a property's name without writing it as a literal.
        /// </summary>
        public static PropertyInfo GetPropertyInfo<TSource, TProperty>(TSource source, Expression<Func<TSource, TProperty>> propertyLambda)
        {
            var body = propertyLambda.Body is UnaryExpression unary ? unary.Operand : propertyLambda.Body;
            var property = (body as MemberExpression)?.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException(string.Format("Expression '{0}' does not refer to a property.", propertyLambda));
            }

            return property;
        }
    }
}
