/*
 * An installer custom action that, on install, appends the current time as a binary-encoded number
 * to SetupClasses.dll in the directory named by the "targ" context parameter. On uninstall it
 * deletes that file and, if present, CustomAction.InstallState there. Each step runs the base
 * installer first, then shows any exception in a message box and rethrows it.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;

namespace CustomAction
{
	/// <summary>
	/// RunInstaller(true) lets installer tooling find and run this class.
	/// </summary>
	[RunInstaller(true)]
	public class Installer1 : System.Configuration.Install.Installer
	{
		private System.ComponentModel.IContainer components = null;
			
		public Installer1()
		{
			InitializeComponent();
		}
		private void  ShowContext()
		{
			StringBuilder sb = new StringBuilder();
			if (Context.Parameters.Keys != null && Context.Parameters.Count > 0)
				foreach (string str in Context.Parameters.Keys)
				{
					sb.AppendFormat("String={0} Value= {1}\n", str, Context.Parameters[str]);
				}
			MessageBox.Show(sb.ToString());
		}
		public override void Install(IDictionary savedState)
		{
			base.Install(savedState);
			try
			{
				string targetDir = Context.Parameters["targ"];
				string fName = System.IO.Path.Combine(targetDir, "SetupClasses.dll");
				// Opening with append true makes repeated installs add to the file rather than
				// replace it.
				using (StreamWriter w = new StreamWriter(fName, true))
				{
					// ToBinary packs ticks and kind into one 64-bit value, written as decimal
					// text.
					w.Write(DateTime.Now.ToBinary());
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Unexpected error:" + ex.Message + "\r\n" + ex.StackTrace);
				// Rethrowing keeps the stack trace and makes the install step fail.
				throw;
			}
		}
		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);
			try
			{
				string targetDir = Context.Parameters["targ"];
				string fName = System.IO.Path.Combine(targetDir, "SetupClasses.dll");
				// File.Delete does not throw when the file is already missing.
				File.Delete(fName);
				fName = System.IO.Path.Combine(targetDir, "CustomAction.InstallState");
				if (File.Exists(fName))
				{
					File.Delete(fName);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Unexpected error:" + ex.Message + "\r\n" + ex.StackTrace);
				throw;
			}
		}
			
		protected override void Dispose(bool disposing)
		{
			// Owned components are released only on explicit disposal, not from a finalizer.
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
