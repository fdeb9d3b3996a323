/*
 * Wraps one ComputationTypeOptions value in a protobuf contract, serialised under field tag 123.
 */
using ProtoBuf;

namespace AlvoNor.Service.Common
{
    [ProtoContract]
    public struct ComputationType
    {
        [ProtoMember(123)]
        public ComputationTypeOptions Type;
        public ComputationType(ComputationTypeOptions type)
        {
            this.Type = type;
        }
    }
}
