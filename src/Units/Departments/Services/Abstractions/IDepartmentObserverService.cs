using System;
using System.Collections.Generic;
using welbeTra.Core.Units.Departments.DbViews;

namespace welbeTra.Core.Units.Departments.Services.Abstractions
{
    public interface IDepartmentObserverService
    {
        /// <summary>
        /// A synchronous property, unlike the async GetPayDepartmentView. DepartmentUpdated is a
        /// plain EventHandler with no payload, so handlers re-read this list.
        /// </summary>
        List<DepartmentPayUtilView> DepartmentViews { get; }

        /// <summary>
        /// Подписаться на обновления изменения записей подразделений для расчете
        /// </summary>
        void Subscribe();

        /// <summary>
        /// Отписаться от обновления записей изменений подразделений
        /// </summary>
        void Unsubscribe();

        /// <summary>
        /// Изменение записей подразделений
        /// </summary>
        event EventHandler DepartmentUpdated;
    }
}
