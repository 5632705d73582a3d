/*
 * Contract for items shown as tabs, exposing only a read-only tab name.
 */
namespace welbeTra.Core.Common.Models.Abstractions
{
	public interface ITabItem
	{
		string TabName { get; }
	}
}
