// Stands in for ExpressMapper (the object-to-object mapper, not served by the package registry here).
// Mapper.Map<TSrc, TDest>(source) builds a new TDest and copies every public readable property of the source to the
// public writable property of the same name on TDest whose type can take the value (the same or a base type, or
// the nullable form of a value type). Null source gives default(TDest). Only the members the middle tier calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ExpressMapper
{
    public static class Mapper
    {
        private static readonly ConcurrentDictionary<(Type, Type), List<(PropertyInfo from, PropertyInfo to)>> maps =
            new ConcurrentDictionary<(Type, Type), List<(PropertyInfo, PropertyInfo)>>();

        public static TDest Map<TSrc, TDest>(TSrc src)
        {
            if (src == null)
                return default(TDest);

            TDest dest = Activator.CreateInstance<TDest>();
            object boxed = dest; // so that a struct destination is written in place
            foreach (var (from, to) in maps.GetOrAdd((typeof(TSrc), typeof(TDest)), key => BuildMap(key.Item1, key.Item2)))
            {
                to.SetValue(boxed, from.GetValue(src));
            }
            return (TDest)boxed;
        }

        private static List<(PropertyInfo, PropertyInfo)> BuildMap(Type srcType, Type destType)
        {
            var destProps = destType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null)
                .GroupBy(p => p.Name)
                .ToDictionary(g => g.Key, g => g.First());

            var result = new List<(PropertyInfo, PropertyInfo)>();
            foreach (var from in srcType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null)
                .GroupBy(p => p.Name).Select(g => g.First()))
            {
                if (destProps.TryGetValue(from.Name, out PropertyInfo to) && to.PropertyType.IsAssignableFrom(from.PropertyType))
                    result.Add((from, to));
            }
            return result;
        }
    }
}
