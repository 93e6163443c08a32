// Stands in for the DataAnnotationsValidator package (class DataAnnotationsValidator.DataAnnotationsValidator,
// not served by the package registry here): System.ComponentModel.DataAnnotations validation of an object (all
// attributes and IValidatableObject), then of the objects its properties hold and of the items of the collections
// its properties hold, recursively; nested results are named "property.member". Each object is validated once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DataAnnotationsValidator
{
    public class DataAnnotationsValidator
    {
        public bool TryValidateObject(object obj, ICollection<ValidationResult> results, IDictionary<object, object> validationContextItems = null)
        {
            return Validator.TryValidateObject(obj, new ValidationContext(obj, null, validationContextItems), results, true);
        }

        public bool TryValidateObjectRecursive<T>(T obj, List<ValidationResult> results, IDictionary<object, object> validationContextItems = null)
        {
            return TryValidateObjectRecursive(obj, results, new HashSet<object>(ReferenceComparer.Instance), validationContextItems);
        }

        private bool TryValidateObjectRecursive(object obj, List<ValidationResult> results, ISet<object> validated,
            IDictionary<object, object> validationContextItems)
        {
            if (obj == null || !validated.Add(obj))
                return true;

            bool result = TryValidateObject(obj, results, validationContextItems);

            var properties = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && !IsLeaf(p.PropertyType));

            foreach (var property in properties)
            {
                object value;
                try
                {
                    value = property.GetValue(obj);
                }
                catch (TargetInvocationException)
                {
                    continue; // a getter that can't answer for this object has nothing to validate
                }
                if (value == null)
                    continue;

                IEnumerable<object> children = value is IEnumerable enumerable && !(value is string)
                    ? enumerable.Cast<object>().Where(item => item != null && !IsLeaf(item.GetType()))
                    : new[] { value };

                foreach (var child in children)
                {
                    var nested = new List<ValidationResult>();
                    if (!TryValidateObjectRecursive(child, nested, validated, validationContextItems))
                    {
                        result = false;
                        results.AddRange(nested.Select(r => new ValidationResult(r.ErrorMessage,
                            r.MemberNames.Select(m => property.Name + "." + m))));
                    }
                }
            }

            return result;
        }

        /// <summary>Types with nothing to validate inside: strings, primitives, enums, and the framework's simple values.</summary>
        private static bool IsLeaf(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[])
                || t == typeof(Type) || typeof(MemberInfo).IsAssignableFrom(t);
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
