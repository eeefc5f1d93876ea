using UnityEngine;
using System.Collections.Generic;

public abstract class Job
{
	private List<Job> mDependencies;

	public bool HasDependency
	{
		get
		{
			// A job with no list yet, or with an emptied list, counts as ready to run.
			return !(mDependencies == null || mDependencies.Count == 0);
		}
	}

	protected Job()
	{
	}

	/// <summary>
	/// Virtual so that subclasses will get access to destroy if one is required.
	/// </summary>
	public virtual void Destroy()
	{

	}

	/// <summary>
	/// Work done in this job.
	/// </summary>
	/// <returns>A boolean for whether the work has proceeded or has been deferred.</returns>
	public abstract bool DoWork();
	public void AddDependency(Job dependency)
	{
		if(mDependencies == null)
		{
			mDependencies = new List<Job>();
		}

		// Duplicates are skipped so that a single ClearDependency call fully releases the
		// dependency.
		int count = mDependencies.Count;
		for(int i = 0; i < count; ++i)
		{
			// THis job is already being dependended on, so we don't do a second add.  
			if(mDependencies[i] == dependency)
			{
				return;
			}
		}

		mDependencies.Add(dependency);
	}

	public void ClearDependency(Job dependency)
	{
		if(mDependencies != null)
		{
			int count = mDependencies.Count;
			for(int i = 0; i < count; ++i)
			{
				if(mDependencies[i] == dependency)
				{
					// Returning straight after the removal keeps the cached count from indexing
					// past the shortened list.
					mDependencies.Remove(mDependencies[i]);
					// It is possilbe there are multiple dependencies Still.  We break because there should only be one of each job as a dependency.  
					return;
				}
			}
		}
	}
}
