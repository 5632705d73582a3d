/*
 * A menu entry with a title, an async command to run and optional nested entries.
 */
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Menu.Models
{
    public class CoreMenuItem
    {
        public string Title { get; set; }
        public IMvxAsyncCommand Command { get; set; }
        public List<CoreMenuItem> SubItems { get; set; }
    }
}
