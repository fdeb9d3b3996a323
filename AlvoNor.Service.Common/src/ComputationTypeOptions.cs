/*
 * Byte-backed enum naming each computation kind; each input type's ComputationType property
 * returns one member.
 */
namespace AlvoNor.Service.Common
{
    public enum ComputationTypeOptions
        : byte
    {
        Heatex = 1,
        RV = 2,
        DBCoils = 3,
        FANselect = 8,
        LeelcoilWH = 9,
        LeelcoilWC = 10,
        LeelcoilDE = 11,
        LeelcoilDC = 12,
    }
}
