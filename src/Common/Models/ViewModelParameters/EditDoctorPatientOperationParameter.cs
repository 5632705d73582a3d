/*
 * Operation parameter that adds a FilledData string to the base Operation and Id.
 */
namespace welbeTra.Core.Common.Models.ViewModelParameters
{
    public class EditDoctorPatientOperationParameter : ViewModelOperationParameter
    {
        public string FilledData;
    }
}
