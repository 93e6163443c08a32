/*
 * Base types for the models. SyradexBase gives each derived object a Newtonsoft JSON form that
 * ToString and Equals both use, and SyradexList is a List limited to those models. Clone on each
 * forwards to DeepClone, which hands off to the Copy extension.
 */
using LordeVan.Utilities.General.Extensions;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class SyradexBase : ICloneable, IDeepCloneable
    {
        public SyradexBase() { }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Equal only when the runtime types match exactly and the JSON strings are identical, so a
        /// derived instance never equals a base one holding the same values.
        /// </summary>
        public override bool Equals(object other)
        {
            return other != null && other.GetType() == this.GetType() && JsonConvert.SerializeObject(this).Equals(JsonConvert.SerializeObject(other));
        }

        public object Clone()
        {
            return this.DeepClone();
        }

        public object DeepClone()
        {
            return this.Copy<SyradexBase>();
        }


    }

    [Serializable]
    public class SyradexList<T> : List<T>, ICloneable, IDeepCloneable where T : SyradexBase
    {
        public SyradexList() : base() { }

        public SyradexList(IEnumerable<T> items) : base(items) { }
        public SyradexList(params T[] items) : base(items) { }

        public object Clone()
        {
            return this.DeepClone();
        }

        public virtual object DeepClone()
        {
            return this.Copy<SyradexList<T>>();
        }
    }
}
