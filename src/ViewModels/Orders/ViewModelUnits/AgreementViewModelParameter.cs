/*
 * An immutable payload that carries the patient id, the order timestamp and the services into
 * PrintAgreementViewModel.Prepare.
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
    public class AgreementViewModelParameter
    {
        public string PatientId { get; }
        public long OrderDate { get; }
     
        public List<PrintOrderServiceView> Services { get; }
    
        public AgreementViewModelParameter(string patientId, long orderDate, IEnumerable<PrintOrderServiceView> services)
        {
            PatientId = patientId;
            OrderDate = orderDate;
            // ToList copies the sequence into a new list, so later changes to the caller's
            // collection do not reach the view model. A null services argument throws here.
            Services = services.ToList();
        }
    }
}
