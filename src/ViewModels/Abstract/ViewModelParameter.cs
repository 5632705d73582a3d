/*
 * Carries a navigation argument as a JSON string: the object constructor serializes it with
 * Json.NET, and Deserialize<T> restores it, throwing if the parameterless constructor left it
 * null.
 */
using System;
using Newtonsoft.Json;

namespace welbeTra.Core.ViewModels.Abstract
{
    public class ViewModelParameter
    {
        public string parameter { get; private set; }

        public ViewModelParameter()
        {
        }

        public ViewModelParameter(object parameter)
        {
            this.parameter = JsonConvert.SerializeObject(parameter);
        }

        public T Deserialize<T>()
        {
            if (parameter == null)
                throw new Exception("Missing ViewModelParameter value");

            return JsonConvert.DeserializeObject<T>(parameter);
        }
    }
}
