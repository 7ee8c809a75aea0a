/*
 * Runs Form6 as the application's main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace Agis
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new Form6());
		}
	}
}
