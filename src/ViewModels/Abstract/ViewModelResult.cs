/*
 * Mirrors ViewModelParameter for a value a view model returns when it closes: it is stored as
 * JSON, and Deserialize<T> throws when nothing was set.
 */
using System;
using Newtonsoft.Json;

namespace welbeTra.Core.ViewModels.Abstract
{
    public class ViewModelResult
    {
        public string parameter { get; private set; }

        public ViewModelResult()
        {
        }

        public ViewModelResult(object parameter)
        {
            this.parameter = JsonConvert.SerializeObject(parameter);
        }

        public T Deserialize<T>()
        {
            if (parameter == null)
                throw new Exception("Missing ViewModelResult value");

            return JsonConvert.DeserializeObject<T>(parameter);
        }
    }
}
