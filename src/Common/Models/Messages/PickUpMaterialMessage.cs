/*
 * MvvmCross messenger message that passes one MaterialPOCO from the sender to every subscriber of
 * this message type.
 */
using welbeTra.Core.Units.Materials.Models;
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class PickUpMaterialMessage : MvxMessage
    {
        public MaterialPOCO Material;

        public PickUpMaterialMessage(object sender, MaterialPOCO material) : base(sender)
        {
            this.Material = material;
        }
    }
}
