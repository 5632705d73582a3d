/*
 * An immutable payload that carries everything PrintOrderViewModel.Prepare reads: the patient,
 * doctor and department ids, the order timestamp, working days, barcode, web access code and
 * services. Values are set once in the constructor and exposed through getter-only properties.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Orders.Models;

namespace welbeTra.Core.ViewModels.Orders.ViewModelUnits
{
    public class PrintOrderViewModelParameter
    {
        public string PatientId { get; }
        public string DoctorId { get; }
        public long OrderDate { get; }
        public long WorkingDays { get; }
        public string DepartmentId { get; }
        public long Barcode { get; }
        public string WebAccessCode { get; }
        public List<PrintOrderServiceView> Services { get; }

        /// <summary>
        /// The parameter order differs from the property order: barcode comes before orderDate and
        /// workingDays. Positional callers must follow this signature, because swapping these long
        /// arguments compiles without error.
        /// </summary>
        public PrintOrderViewModelParameter(string patientId, string doctorId,long barcode,  long orderDate, long workingDays,
            string departmentId, string webAccessCode,  IEnumerable<PrintOrderServiceView> services)
        {
            PatientId = patientId;
            DoctorId = doctorId;
            OrderDate = orderDate;
            WorkingDays = workingDays;
            DepartmentId = departmentId;
            Barcode = barcode;
            WebAccessCode = webAccessCode;
            // The services sequence is copied into a new list, and a null argument throws at this
            // point.
            Services = services.ToList();
        }
    }
}
