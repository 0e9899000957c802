namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// A Factory for <see cref="ISheetSession"/> implementations
	/// </summary>
	public interface ISessionFactory
	{
		/// <summary>
		/// Creates a new session (object).
		/// </summary>
		ISheetSession CreateSheetSession ();

		/// <summary>
		/// Gets the system configuration.
		/// </summary>
		/// <value>The system configuration.</value>
		ISystemConfiguration SystemConfiguration { get;  }
	}
}
