using System;
using System.Collections.Generic;
using Ixvera.Dorronex.Sheela.Lib.Extractor;
using Ixvera.Dorronex.Sheela.Lib.Values;

namespace Ixvera.Dorronex.Sheela.Lib
{
	/// <summary>
	/// Carries per-object render state. Being a struct, it is copied on assignment, so changes to a
	/// copy do not reach the caller. The list reference is shared, however.
	/// </summary>
	internal struct RenderContext
	{
		/// <summary>
		/// A list with transformations.
		/// </summary>
		/// <see cref="Transformations"/>
		public List<Tuple<string, Transformation>> Transformations;

		/// <summary>
		/// The ClipPath Calculated from the ObjectHistory ClipPath-Transformations combination.
		/// Set to <c>EmptyBox</c> if no path is available.
		/// </summary>
		/// <value>The ClipPath.</value>
		public Rectangle ClipPath;

		/// <summary>
		/// The face it needs to be printed on.
		/// </summary>
		public Face Face;

		/// <summary>
		/// The Objecthistory currently being processed.
		/// </summary>
		/// <value>The object history.</value>
		internal ObjectHistory ObjectHistory;
	}
}
