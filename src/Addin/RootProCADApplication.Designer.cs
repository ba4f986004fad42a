namespace RCAddInSmallCleanCS
{
	[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Applications.ProgrammingModel.dll", "9.0.0.0")]
	public sealed partial class RootProCADApplication : RootPro.RootProCAD.ApplicationEntryPoint, Microsoft.VisualStudio.Tools.Applications.Runtime.IEntryPoint
	{
		public event System.EventHandler Startup;

		public event System.EventHandler Shutdown;

		public RootProCADApplication()
		{
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Diagnostics.DebuggerNonUserCode]
		private void OnStartup()
		{
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void FinishInitialization()
		{
			base.FinishInitialization();
			this.OnStartup();
			this.InternalStartup();
			if (this.Startup != null)
			{
				this.Startup(this, System.EventArgs.Empty);
			}
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void OnShutdown()
		{
			if (this.Shutdown != null)
			{
				this.Shutdown(this, System.EventArgs.Empty);
			}
			base.OnShutdown();
		}

		[System.Diagnostics.DebuggerNonUserCode]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override string PrimaryCookie
		{
			get
			{
				return "RootProCADApplication";
			}
		}
	}
}
