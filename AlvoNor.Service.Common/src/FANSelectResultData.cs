/*
 * Protobuf result of a FANselect computation. Tags 1–3 are plain fields and 4–9 auto-properties,
 * and all are serialised by tag. IsValid must stay a public field, because FooServiceConnector
 * sets it by reflection through GetField.
 */
using ProtoBuf;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public class FANSelectResultData
    {
        [ProtoMember(1)]
        public bool IsValid;

        [ProtoMember(2)]
        public double ImmediateCurrent;

        [ProtoMember(3)]
        public double PressureGraient;

        [ProtoMember(4)]
        public double ImmediateInputPower { get; set; }

        [ProtoMember(5)]
        public double ImmediateRevolutions { get; set; }

        [ProtoMember(6)]
        public double SFP { get; set; }

        [ProtoMember(7)]
        public int SFPClass { get; set; }

        [ProtoMember(8)]
        public double ERPStaticEfficiency { get; set; }

        [ProtoMember(9)]
        public string ERPClass { get; set; }
    }
}
