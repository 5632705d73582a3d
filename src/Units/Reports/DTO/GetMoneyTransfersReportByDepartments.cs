/*
 * Extends the company-wide money transfers request with department ids and keeps its dates, format
 * and mail fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetMoneyTransfersReportByDepartments : GetMoneyTransfersReportByCompany
    {
        [JsonProperty(PropertyName = "department_ids")]
        public List<string> DepartmentIds;
    }
}
