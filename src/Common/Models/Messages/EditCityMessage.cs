/*
 * MvvmCross messenger message that carries a city id string to its subscribers.
 */
using MvvmCross.Plugins.Messenger;

namespace welbeTra.Core.Common.Models.Messages
{
    public class EditCityMessage : MvxMessage
    {
        public string CityId;

        public EditCityMessage(object sender, string cityId) : base(sender)
        {
            CityId = cityId;
        }
    }
}
