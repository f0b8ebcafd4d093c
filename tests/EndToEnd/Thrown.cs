using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.EndToEnd
{
	/// <summary>The exceptions the game logs from its making to None(): a job that logs one is broken.</summary>
	internal sealed class Thrown : IDisposable
	{
		private readonly List<string> thrown = new List<string>();

		public Thrown()
		{
			Application.logMessageReceived += Caught;
		}

		private void Caught(string pText, string pStack, LogType pType)
		{
			if (pType == LogType.Exception)
			{
				thrown.Add(pText + pStack);
			}
		}

		/// <summary>Checks that none was logged.</summary>
		public void None()
		{
			Assert.True(thrown.Count == 0, string.Join("\n", thrown));
		}

		public void Dispose()
		{
			Application.logMessageReceived -= Caught;
		}
	}

	/// <summary>A test class each of whose tests fails when the game logs an exception while it runs.</summary>
	public abstract class ThrownLog : IDisposable
	{
		private readonly Thrown thrown = new Thrown();

		public void Dispose()
		{
			thrown.Dispose();
			thrown.None();
		}
	}
}
