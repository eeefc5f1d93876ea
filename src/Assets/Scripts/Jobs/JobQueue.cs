using UnityEngine;
using System.Collections.Generic;
using System.Threading;

// Class that is responsible for managing work that should be done on a background thread and get that work engaged and finished properly.  
public class JobQueue
{
	/// <summary>
	/// Worker thread class that handles setting up and running a thread in the background that can pick up work.  
	/// </summary>
	private class WorkerThread
	{
		/// <summary>
		/// Each worker owns its own event. Wake sets it, and a set event releases one WaitOne and
		/// then resets.
		/// </summary>
		private AutoResetEvent mSignal = null;
		private Thread mThread = null;
		private bool mAlive = true;

		public WorkerThread()
		{
			mSignal = new AutoResetEvent(false);
			mThread = new Thread(Worker);

			mThread.Start();
		}

		public void Wake()
		{
			mSignal.Set();
		}

		public void Terminate()
		{
			// The flag is cleared before the signal so a worker blocked in WaitOne wakes, sees it
			// and leaves the loop. A worker busy in DoWork finishes that job first, and Join waits
			// for it.
			mAlive = false;

			mSignal.Set();

			mThread.Join();
		}

		private void Worker()
		{
			while(mAlive)
			{
				Job job = JobQueue.Instance.GetReadyBackgroudThreadJob();
				if(job != null)
				{
					// An unfinished job goes to the back of the background list and is retried
					// later, possibly by another worker.
					bool finished = job.DoWork();
					if(!finished)
					{
						JobQueue.Instance.AddBackgroundJob(job);
					}
					else
					{
						// Completion releases any waiting job, main-thread or background, that
						// depended on this one.
						JobQueue.Instance.ClearDependencyFromWaitingJobs(job);
					}
				}
				else
				{
					// A worker only sleeps when no job is ready. Adding a ready job, or a
					// dependency being released, wakes every worker.
					mSignal.WaitOne();
				}
			}
		}
	}

	// THese are classes that can be put on the queue to promote work back to the mainthread that is needed.  
	private class SwitchToMainThreadJob : Job
	{
		/// <summary>
		/// Set when the wrapped job finishes or on Destroy, releasing the thread blocked in
		/// AddMainThreadJob.
		/// </summary>
		private AutoResetEvent mSignal;

		private Job mMainThreadJob;

		public SwitchToMainThreadJob(Job mainThreadJob)
		{
			mSignal = new AutoResetEvent(false);
            mMainThreadJob = mainThreadJob;
		}


		public AutoResetEvent Signal
		{
			get
			{
				return mSignal;
			}
		}

		public override void Destroy ()
		{
			mSignal.Set();
		}

		public override bool DoWork()
		{
			bool result = mMainThreadJob.DoWork();

			// On failure Update requeues this wrapper, so the blocked caller keeps waiting until a
			// later success.
			if(result == true)
			{
				JobQueue.Instance.ClearDependencyFromWaitingJobs(mMainThreadJob);
                mSignal.Set();
            }
			return result;
		}
	}

	private const int k_NumBackGroundThreads = 3;
	private static JobQueue s_Instance = null;



	public static JobQueue Instance
	{
		get
		{
			if(s_Instance == null)
			{
				s_Instance = new JobQueue();
			}

			return s_Instance;
		}
	}


	private List<Job> mMainThreadWaitingJobs = null;
	private List<Job> mBackgroundThreadWaitingJobs = null;
	private object mMainThreadLockObject = null;
	private object mBackgroundThreadLockObject = null;

	private WorkerThread[] mBackgroundThreads = null;
	private Job mMainThreadActiveJob = null;
	private int mMainThreadId;
	private bool mShuttingDown = false;

	/// <summary>
	/// Initialize the job queue.  This hopefully is on a thread that good for processing because it must be done on the main thread.  We just assume you made the init
	/// call on the main thread.  
	/// </summary>
	public void Initialize()
	{

		// Recorded so AddMainThreadJob can tell a call on the main thread from one on a worker.
		mMainThreadId = Thread.CurrentThread.ManagedThreadId;
		mShuttingDown = false;
		mMainThreadLockObject = new object();
		mBackgroundThreadLockObject = new object();
		mMainThreadWaitingJobs = new List<Job>();
		mBackgroundThreadWaitingJobs = new List<Job>();
		mBackgroundThreads = new WorkerThread[k_NumBackGroundThreads];

		for(int i = 0; i < k_NumBackGroundThreads; ++i)
		{
			mBackgroundThreads[i] = new WorkerThread();
		}
	}

	/// <summary>
	/// Shutdown the job queue on the game exiting or the game cleaning up its resources.  
	/// </summary>
	public void Shutdown()
	{
		if(this == null)
		{
			return;
		}
		// The flag is set under the same lock AddMainThreadJob uses. Every switch job is therefore
		// destroyed either here or as soon as it is added, and no caller stays blocked.
		lock(mMainThreadLockObject)
		{
			mShuttingDown = true;
			int count = mMainThreadWaitingJobs.Count;
			for(int i = 0; i < count; ++i)
			{
				mMainThreadWaitingJobs[i].Destroy();
			}
		}

		for(int i = 0; i < k_NumBackGroundThreads; ++i)
		{
			mBackgroundThreads[i].Terminate();
		}


		// With the lists null, Update and the Add methods do nothing afterwards.
		mMainThreadLockObject = null;
		mBackgroundThreadLockObject = null;
		mMainThreadWaitingJobs = null;
		mBackgroundThreadWaitingJobs = null;
		mBackgroundThreads = null;
		mMainThreadActiveJob = null;
	}

	/// <summary>
	/// Update this instance.  This is done to progress work along on different threads if there is work that is dependent on that work
	/// </summary>
	public void Update()
	{
		if(mMainThreadWaitingJobs != null)
		{
			// At most one main-thread job runs per Update call.
			if(mMainThreadActiveJob == null)
			{
				mMainThreadActiveJob = GetReadyMainThreadJob();
			}

			if(mMainThreadActiveJob != null)
			{
				bool succeeded = mMainThreadActiveJob.DoWork();
				if(!succeeded)
				{
					// If the job can't be completed this go down it stays active and we defer until later in the update if the job can be completed.  
					// This creates a backoff algorithm in importance of the job because we get called way more often on this thread
					AddMainThreadJob(mMainThreadActiveJob, false);
					mMainThreadActiveJob = null;
				}
				else
				{
					// If the job was completed we publish with the queue that it has been completed so anything dependent on it now becomes active.  
					ClearDependencyFromWaitingJobs(mMainThreadActiveJob);
					mMainThreadActiveJob = null;
				}
			}
		}
	}

	public void AddBackgroundJob(Job job)
	{
		// Will be a null value if the singleton hasn't been initialized.  
		if(mMainThreadWaitingJobs != null)
		{
			bool wakeUpThreads = false;
			lock(mBackgroundThreadLockObject)
			{
				mBackgroundThreadWaitingJobs.Add(job);
                // A job still waiting on dependencies doesn't wake workers.
                // ClearDependencyFromWaitingJobs wakes them once it becomes ready.
                wakeUpThreads = !job.HasDependency;
			}

			if(wakeUpThreads)
			{
				WakeUpBackgroundThreads();
			}
		}
	}

	public void AddMainThreadJob(Job job, bool forceSynchronous)
	{
		// Will be a null value if the singleton hasn't been initialized.  
		if(mMainThreadWaitingJobs != null)
		{
            if(forceSynchronous == false)
			{
				lock(mMainThreadLockObject)
				{
					mMainThreadWaitingJobs.Add(job);
				}
			}
			// If the job is forced synchrnoous then we must either execute the job on this thread (assuming it is the main thread) or wait 
			// till the job is completed on some other thread.  
			else
			{
				int currentId = Thread.CurrentThread.ManagedThreadId;
				// If we are on the main thread already and this is synchronous then lets execute the job here and not wait till there is an update.  
				if(currentId == mMainThreadId)
				{
					// Runs in place and in full instead of waiting for the next Update.
					bool succeeded = job.DoWork();
					while(!succeeded)
					{
						if(job.HasDependency)
						{
							Logger.Log("Job that was synchronously on the main thread attempted to wait on dependencies which is not supported", 0, LogTag.Default);
							return;
						}
						// Endless loop which is so bad but probably what the users intended.  
						succeeded = job.DoWork();
					}
					ClearDependencyFromWaitingJobs(job);
				}
				else
				{
					// From any other thread, the job is wrapped and queued for the main thread,
					// and this thread blocks until the wrapper signals.
					SwitchToMainThreadJob switchThreadJob = new SwitchToMainThreadJob(job);
					lock(mMainThreadLockObject)
					{
						mMainThreadWaitingJobs.Add(switchThreadJob);
						if(mShuttingDown)
						{
							switchThreadJob.Destroy();
						}
					}
					switchThreadJob.Signal.WaitOne();
				}
			}
		}
	}

	private void ClearDependencyFromWaitingJobs(Job job)
	{
		bool wakeUpBackgroundThreads = false;
		// The two locks are taken one after the other, never nested.
		lock(mMainThreadLockObject)
		{
			int mtCount = mMainThreadWaitingJobs.Count;
			for(int index = 0; index < mtCount; ++index)
			{
				mMainThreadWaitingJobs[index].ClearDependency(job);
			}
		}
		lock(mBackgroundThreadLockObject)
		{
			int mtCount = mBackgroundThreadWaitingJobs.Count;
			for(int index = 0; index < mtCount; ++index)
			{
				bool prevHasDependency = mBackgroundThreadWaitingJobs[index].HasDependency;
				mBackgroundThreadWaitingJobs[index].ClearDependency(job);
				// Workers are woken only when a background job has just lost its last dependency.
				if(prevHasDependency && !mBackgroundThreadWaitingJobs[index].HasDependency)
				{
					wakeUpBackgroundThreads = true;
				}
			}

		}

		if(wakeUpBackgroundThreads)
		{
			WakeUpBackgroundThreads();
		}
	}

	private void WakeUpBackgroundThreads()
	{
		for(int i = 0; i < k_NumBackGroundThreads; ++i)
		{
			mBackgroundThreads[i].Wake();
		}
	}

	private Job GetReadyMainThreadJob()
	{
		lock(mMainThreadLockObject)
		{
			int mtCount = mMainThreadWaitingJobs.Count;
			for(int i = 0; i < mtCount; ++i)
			{
				// Picks the first ready job in list order. A deferred job was appended at the end,
				// so jobs already waiting go first.
				if(!mMainThreadWaitingJobs[i].HasDependency)
				{
					Job job = mMainThreadWaitingJobs[i];
					mMainThreadWaitingJobs.Remove(job);
					return job;
				}
			}
		}

		return null;
	}

	private Job GetReadyBackgroudThreadJob()
	{
		lock(mBackgroundThreadLockObject)
		{
			int btCount = mBackgroundThreadWaitingJobs.Count;
			for(int i = 0; i < btCount; ++i)
			{
				if(!mBackgroundThreadWaitingJobs[i].HasDependency)
				{
					Job job = mBackgroundThreadWaitingJobs[i];
					mBackgroundThreadWaitingJobs.Remove(job);
					return job;
				}
			}
		}

		return null;
	}
}
