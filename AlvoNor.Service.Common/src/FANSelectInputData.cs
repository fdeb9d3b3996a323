/*
 * Reference-type input for a FANselect computation that can serve as a ServiceCache key. Equality
 * needs the article number to match exactly, and treats volume flows within 0.005 and static
 * pressures within 1.0 as equal. Clone gives the shallow copy that ServiceCache.CacheValue stores
 * as the key.
 */
using ProtoBuf;
using System;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public class FANSelectInputData
        : IServiceInputData, IEquatable<FANSelectInputData>, ICloneable
    {
        [ProtoMember(1)]
        public string ArticleNumber;

        [ProtoMember(2)]
        public double VolumeFlow;

        [ProtoMember(3)]
        public double StaticPressure;

        public ComputationTypeOptions ComputationType
        {
            get { return ComputationTypeOptions.FANselect; }
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public bool Equals(FANSelectInputData other)
        {
            return this.ArticleNumber == other.ArticleNumber
                && ServiceCache.EqualVolumeFlow(this.VolumeFlow, other.VolumeFlow)
                && ServiceCache.EqualStaticPressure(this.StaticPressure, other.StaticPressure);
        }

        public override bool Equals(object obj)
        {
            // A null or a different type fails the cast and yields false before any field is
            // compared.
            FANSelectInputData data = obj as FANSelectInputData;

            return data != null ? this.Equals(data) : false;
        }

        /// <summary>
        /// Hashes only the article number, the one exactly compared field, so inputs equal within
        /// tolerance share a hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ArticleNumber.GetHashCode();
        }
    }
}
