/*
 * A settable parameter object that extends the shared operation parameter type. It carries the
 * department, city, initial date, responsible user, location and initial patient, and holds no
 * logic.
 */
using System;
using welbeTra.Core.Common.Models.ViewModelParameters;

namespace welbeTra.Core.ViewModels.Orders.ViewModelUnits
{
    public class CalloutViewModelParameter : Common.Models.ViewModelOperationParameter
    {
        /// <summary>
        /// Оригинальный отдел заявки
        /// </summary>
        public string DepartmentId { get; set; }
        public string CityId { get; set; }

        public DateTime InitialDate { get; set; }

        public string ResponsibleUserId { get; set; }
        
        public LocationParameter LocationParameter { get; set; }

        public string InitialPatientId { get; set; }
    }
}
