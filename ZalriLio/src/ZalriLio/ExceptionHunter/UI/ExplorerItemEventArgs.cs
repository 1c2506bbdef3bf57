using System;

namespace ZalriLio.ExceptionHunter.UI
{
	/// <summary>
	/// Handles the choice of an engine object (assembly, namespace, class or method) to show in the explorer.
	/// </summary>
	internal delegate void ExplorerSelectionHandler(object sender, ExplorerItemEventArgs e);

	internal class ExplorerItemEventArgs : EventArgs
	{
		private readonly object m_Item;

		internal ExplorerItemEventArgs(object item)
		{
			m_Item = item;
		}

		public object GetItem()
		{
			return m_Item;
		}
	}
}
