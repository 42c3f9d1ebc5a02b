/*
 * Tasks whose start only invokes a caller-supplied Action, in plain and result-typed variants on
 * TaskBase. Start runs the action synchronously and returns the task for chaining.
 */
using System;
using JetBrains.Annotations;
using RalneVan.Impl;

namespace RalneVan
{
	public class BasicTask : TaskBase
	{
		[UsedImplicitly]
		public Action Action { get; set; }

		public BasicTask Start()
		{
			StartTask();
			return this;
		}

		protected override void StartTask()
		{
			// Action must be assigned before Start, as it is invoked directly.
			Action();
		}

		public override string ToString()
		{
			return base.ToString() + " with action " + Action;
		}
	}

	public class BasicTask<TResult> : TaskBase<TResult>
	{
		[UsedImplicitly]
		public Action Action { get; set; }

		public BasicTask<TResult> Start()
		{
			StartTask();
			return this;
		}

		protected override void StartTask()
		{
			Action();
		}

		public override string ToString()
		{
			return base.ToString() + " with action " + Action;
		}
	}
}
