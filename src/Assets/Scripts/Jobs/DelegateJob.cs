/*
 * Wraps a parameterless delegate as a Job whose DoWork runs it once and always reports completion.
 */
using UnityEngine;

public class DelegateJob : Job
{
	public delegate void DoWorkDelegate();


	private DoWorkDelegate mDelegate;

	public DelegateJob(DoWorkDelegate workDelegate)
	{
		mDelegate = workDelegate;
	}

	public override bool DoWork() {
		mDelegate();
		return true;
	}
}
