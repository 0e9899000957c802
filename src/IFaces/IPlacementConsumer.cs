namespace Ixvera.Dorronex.Sheela.Lib.IFaces
{
	/// <summary>
	/// Handles incoming placements.
	/// </summary>
	internal interface IPlacementConsumer
	{
		/// <summary>
		/// Gets and sets the input, now a queue but possibly something else in the future.
		/// </summary>
		/// <value>The input queue.</value>
		IPlacementInputQueue InputQueue { get; set; }

		/// <summary>
		/// Is called to indicate that new placements are available on the <see cref="InputQueue"/>.
		/// </summary>
		void NewPlacementsAvailable ();

		/// <summary>
		/// Is called to indicate that a new deliverset has started.
		/// </summary>
		/// <param name="firstSetOfJob">Indicates if this is the first deliverset of the job.</param>
		void Start(bool firstSetOfJob);
		
		/// <summary>
		/// Is called to indicate that the ending of an deliverset has been reached.
		/// </summary>
		/// <param name="lastSetOfJob">Indicates if this was the last deliverset of the job.</param>
		void Finish(bool lastSetOfJob);
	}

	/// <summary>
	/// Represents an input queue from which placements can be dequeued.
	/// </summary>
	internal interface IPlacementInputQueue
	{
		/// <summary>
		/// Gets the number of element contained in the <see cref="IPlacementInputQueue"/>.
		/// </summary>
		/// <value>The count.</value>
		int Count { get; }

		/// <summary>Gets the number of items dequeued</summary>
		/// <value>The dequeued placements.</value>
		int DequeuedPlacements { get; }

		/// <summary>
		/// Attempts to remove and return the object at the beginning of the input queue.
		/// </summary>
		/// <returns>The placement removed from the input queue.</returns>
		Placement Dequeue ();

		/// <summary>
		/// Dequeue the specified n.
		/// </summary>
		/// <param name="n">N.</param>
		System.Collections.Generic.IEnumerable<Placement> Dequeue (int n);

		/// <summary>
		/// Returns the object at the beginning of the input queue without removing it.
		/// </summary>
		/// <returns>The placement at the beginning of the input queue.</returns>
		Placement Peek ();

		/// <summary>
		/// Implies a Peek, but also the tagging and queueing of the tagging events.
		/// </summary>
		/// <returns>The and tag.</returns>
		Placement PeekAndTag (int n);

		/// <summary>
		/// Returns true if all placemnets have been produced and the input queue has been empty once.
		/// </summary>
		/// <returns><c>true</c>, if the placement production has been finished, <c>false</c> otherwise.</returns>
		bool IsFinished { get; }

		/// <summary>
		/// Gets whether this is the first set of the job or not.
		/// </summary>
		/// <value><c>true</c> if is first set of job; otherwise, <c>false</c>.</value>
		bool IsFirstSetOfJob { get; }

		/// <summary>
		/// Gets whether this is the last set of the job or not.
		/// </summary>
		/// <value><c>true</c> if is last set of job; otherwise, <c>false</c>.</value>
		bool IsLastSetOfJob { get; }
	}
}
