namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// Represents an queue onto which placements can be enqueued.
	/// </summary>
	internal interface IPlacementOutputQueue
	{		
		/// <summary>
		/// Is called to indicate that a new deliverset has started.
		/// </summary>
		/// <param name="firstSetOfJob">Indicates if this is the first deliverset of the job.</param>
		void Start(bool firstSetOfJob);
		
		/// <summary>
		/// Writes a placement at the end of the output queue.
		/// </summary>
		/// <param name="placement">The placement to be written to the output queue.</param>
		void Enqueue (Placement placement);
		
		/// <summary>
		/// Is called to indicate that the ending of an deliverset has been reached.
		/// </summary>
		/// <param name="lastSetOfJob">Indicates if this was the last deliverset of the job.</param>
		void Finish(bool lastSetOfJob);
	}
}
