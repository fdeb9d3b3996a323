/*
 * Abstract base for the four Leelcoil input kinds, holding the coil geometry, material codes and
 * construction codes they share. ProtoInclude tags let protobuf-net serialise a subclass through
 * the base type and restore the right subtype. The shared members use tags 1–24, and each subclass
 * adds its own fields in a nested message. Subclasses build Equals from BasePropertiesAreEqual
 * plus their own tolerant checks and reuse this GetHashCode. Clone supplies the key copy that
 * ServiceCache.CacheValue stores.
 */
using ProtoBuf;
using System;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    [ProtoInclude(0100, typeof(LeelcoilWHInputData))]
    [ProtoInclude(0200, typeof(LeelcoilDEInputData))]
    [ProtoInclude(0300, typeof(LeelcoilDCInputData))]
    [ProtoInclude(0400, typeof(LeelcoilWCInputData))]
    public abstract class LeelcoilInputDataBase
      : IServiceInputData, ICloneable
    {
        [ProtoMember(1)]
        public string Pattern { get; set; }
        [ProtoMember(2)]
        public double DistanceBetweenFins { get; set; }
        [ProtoMember(3)]
        public string SurfaceOfFins { get; set; }
        [ProtoMember(4)]
        public short NumberOfRows { get; set; }
        [ProtoMember(5)]
        public short NumberOfCircuits { get; set; }
        [ProtoMember(6)]
        public short TypeDimension { get; set; }
        [ProtoMember(7)]
        public float CoilHeight { get; set; }
        [ProtoMember(8)]
        public float FinBlockHeight { get; set; }
        [ProtoMember(9)]
        public float FinBlockWidth { get; set; }
        [ProtoMember(10)]
        public float CoilLenght { get; set; }
        [ProtoMember(11)]
        public float CoilHeightIncludingPlates { get; set; }
        [ProtoMember(12)]
        public float CoilWidth { get; set; }
        [ProtoMember(13)]
        public short MaterialOfCasing { get; set; }
        [ProtoMember(14)]
        public short MaterialOfTubes { get; set; }
        [ProtoMember(15)]
        public short MaterialOfFins { get; set; }
        [ProtoMember(16)]
        public short TypeOfCoil { get; set; }
        [ProtoMember(17)]
        public short TransportVersion { get; set; }
        [ProtoMember(18)]
        public short DirectionOfAir { get; set; }
        [ProtoMember(19)]
        public short TypeOfTube { get; set; }
        [ProtoMember(20)]
        public short TypeOfConnectToOut { get; set; }
        /// <summary>
        /// From here the members are plain fields rather than properties, but protobuf-net
        /// serialises both kinds by tag in the same way.
        /// </summary>
        [ProtoMember(21)]
        public short NumberOfTubes;
        [ProtoMember(22)]
        public short NumberOfInjections;
        [ProtoMember(23)]
        public short RankOfCoil;
        [ProtoMember(24)]
        public short NumberOfSubCoils;

        /// <summary>
        /// Each subclass returns a fixed member. With no ProtoMember, the value follows from the
        /// concrete type after deserialisation rather than being stored.
        /// </summary>
        public abstract ComputationTypeOptions ComputationType { get; }

        /// <summary>
        /// XORs only the computation kind, pattern, row count and circuit count.
        /// BasePropertiesAreEqual compares all four exactly, so any two objects it calls equal get
        /// the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ComputationType.GetHashCode()
                 ^ this.Pattern.GetHashCode()
                 ^ this.NumberOfRows.GetHashCode()
                 ^ this.NumberOfCircuits.GetHashCode();
        }

        /// <summary>
        /// Compares every shared member exactly, floats included, and also compares
        /// ComputationType, so objects of different subtypes never match. Subclasses call this
        /// first and return false without running their own tolerant checks when it fails.
        /// </summary>
        protected static bool BasePropertiesAreEqual(LeelcoilInputDataBase x, LeelcoilInputDataBase y)
        {
            return x.Pattern == y.Pattern
                && x.DistanceBetweenFins == y.DistanceBetweenFins
                && x.SurfaceOfFins == y.SurfaceOfFins
                && x.NumberOfRows == y.NumberOfRows
                && x.NumberOfCircuits == y.NumberOfCircuits
                && x.TypeDimension == y.TypeDimension
                && x.CoilHeight == y.CoilHeight
                && x.FinBlockHeight == y.FinBlockHeight
                && x.FinBlockWidth == y.FinBlockWidth
                && x.CoilLenght == y.CoilLenght
                && x.CoilHeightIncludingPlates == y.CoilHeightIncludingPlates
                && x.CoilWidth == y.CoilWidth
                && x.MaterialOfCasing == y.MaterialOfCasing
                && x.MaterialOfTubes == y.MaterialOfTubes
                && x.MaterialOfFins == y.MaterialOfFins
                && x.TypeOfCoil == y.TypeOfCoil
                && x.TransportVersion == y.TransportVersion
                && x.DirectionOfAir == y.DirectionOfAir
                && x.TypeOfTube == y.TypeOfTube
                && x.TypeOfConnectToOut == y.TypeOfConnectToOut
                && x.NumberOfTubes == y.NumberOfTubes
                && x.NumberOfInjections == y.NumberOfInjections
                && x.RankOfCoil == y.RankOfCoil
                && x.NumberOfSubCoils == y.NumberOfSubCoils
                && x.ComputationType == y.ComputationType;
        }

        /// <summary>
        /// MemberwiseClone copies the runtime subtype field by field. The fields are value types or
        /// immutable strings, so the copy does not change when the original is later modified.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
