/*
 * Nested string keys map to double values, settable as a whole dictionary.
 */
using System.Collections.Generic;

namespace welbeTra.Core.PlatformAbstractions
{
	public interface IDataGridSettingsService
	{
		Dictionary<string, Dictionary<string, double>> DataGridDictionary { get; set; }
	}
}
