/*
 * Two observable pairs: the translated ActiveString label maps to true and the NotActiveString
 * label to false.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Resources;

namespace welbeTra.Core.Common.Collections
{
	public class YesNoCollection : MvxObservableCollection<KeyValuePair<string, Boolean?>>
	{
		/// <summary>
		/// Labels are read once here; KeyValuePair is immutable, so later language changes leave
		/// them as built.
		/// </summary>
		public YesNoCollection()
		{
			Add(new KeyValuePair<string, Boolean?>(Translator.GetText("ActiveString"), true));
            Add(new KeyValuePair<string, Boolean?>(Translator.GetText("NotActiveString"), false));
		}
	}
}
