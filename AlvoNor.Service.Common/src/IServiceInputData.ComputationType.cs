/*
 * Adds to the service input contract a read-only choice of computation type.
 */
namespace AlvoNor.Service.Common;

public partial interface IServiceInputData
{
    ComputationTypeOptions ComputationType { get; }
}
