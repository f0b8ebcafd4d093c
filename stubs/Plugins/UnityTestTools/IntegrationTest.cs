// Stand-in for Unity Test Tools' IntegrationTest class: the attributes that mark a scene test.
using System;

/// <summary>
/// Marks for integration test behaviours; they carry what the test runner would read.
/// </summary>
public static class IntegrationTest
{
	/// <summary>The test is built at run time from the named behaviour.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class DynamicTestAttribute : Attribute
	{
		public DynamicTestAttribute(string pSceneName)
		{
			SceneName = pSceneName;
		}

		public string SceneName { get; private set; }
	}

	/// <summary>The test passes once all of its assertions have succeeded.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class SucceedWithAssertionsAttribute : Attribute
	{
	}
}
