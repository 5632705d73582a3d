/*
 * MvvmCross messenger message that passes one DepartmetnServicePOCO (type name as written) from
 * the sender to every subscriber of this message type.
 */
using welbeTra.Core.Units.Services.Models;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class RemoveDepartmentServiceMessage : MvxMessage
    {
        public DepartmetnServicePOCO DepartmentService;

        public RemoveDepartmentServiceMessage(object sender, DepartmetnServicePOCO departmentService) : base(sender)
        {
            DepartmentService = departmentService;
        }
    }
}
