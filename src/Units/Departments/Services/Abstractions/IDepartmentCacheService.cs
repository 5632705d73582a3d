using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Enums;

namespace welbeTra.Core.Units.Departments.Services.Abstractions
{
    /// <summary>
    /// Reads departments as entities or as views. GetDepartments has four overloads: paged, all, by
    /// an id list and by direction.
    /// </summary>
    public interface IDepartmentCacheService
    {
        Task<DepartmentEntity> GetDepartment(string departmentId);

        /// <summary>
        /// Paged by count and offset, returning views.
        /// </summary>
        Task<List<DepartmentView>> GetDepartments(int count, int offset);

        Task<DepartmentView> GetDepartmentView(string doctorId);

        /// <summary>
        /// Optional filters: departmentType defaults to DepartmentTypeEnum.Default and isActive to
        /// null.
        /// </summary>
        Task<List<DepartmentView>> SearchDepartments(string query, int count, int offset, DepartmentTypeEnum departmentType = DepartmentTypeEnum.Default, bool? isActive = null);

        /// <summary>
        /// This overload takes no arguments and returns entities, not views.
        /// </summary>
        Task<List<DepartmentEntity>> GetDepartments();

        /// <summary>
        /// Возвращает подразделения по идентификаторам
        /// </summary>
        Task<List<DepartmentView>> GetDepartmentViewsByIds(IEnumerable<string> ids);

        /// <summary>
        /// Возвращает подразделения по идентификаторам компаний
        /// </summary>
        Task<List<DepartmentEntity>> GetDepartmentsByCompanyIds(IEnumerable<string> companyIds);

        /// <summary>
        /// Возвращает подразделения по идентификаторам
        /// </summary>
        Task<List<DepartmentEntity>> GetDepartments(List<string> departmentIds);
        
        /// <summary>
        /// Возвращает подразделения c исключением по идентификатору компании
        /// </summary>
        Task<List<DepartmentEntity>> GetDepartmentsWithExcludedCompanyId(string excludedCompanyId);

        /// <summary>
        /// Возвращает подразделения по идентификаторам компаний и типе подразделения
        /// </summary>
        Task<List<DepartmentEntity>> GetDepartmentsByCompanyIdsAndDepartmentType(IEnumerable<string> companyIds, DepartmentTypeEnum type);

        /// <summary>
        /// Получить подразделения по направлению
        /// (Station - лаборатория|подразделение, Callout - выезд)
        /// </summary>
        Task<List<DepartmentEntity>> GetDepartments(DepartmentTypeEnum type);

        /// <summary>
        /// Возвращает вид подразделения для расчета заявки по идентификатору
        /// </summary>
        Task<List<DepartmentPayUtilView>> GetPayDepartmentView(IEnumerable<string> ids);

        /// <summary>
        /// Возвращает города для подразделений
        /// </summary>
        Task<List<CityEntity>> GetDepartmentCities(IEnumerable<string> departmentIds);

        /// <summary>
        /// Записи подразделений для получения отчетов
        /// </summary>
        Task<List<ReportDepartmentView>> GetDepartmentsForReport(IEnumerable<string> departmentIds);

        /// <summary>
        /// Получение подразделений типа "Выезд" по идентификаторам для получения частичных отчетов
        /// </summary>
        Task<List<DepartmentView>> GetCalloutDepartmentViewsByIds(IEnumerable<string> ids);
    }
}
