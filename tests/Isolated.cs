using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

/// <summary>
/// Runs a test in a fresh copy of the program (engine, plugins, game), as a new process would start it:
/// the game keeps its state in statics. Use as the first line of a test: if (Isolated.Enter(this)) return;
/// </summary>
public static class Isolated
{
	sealed class Copy : AssemblyLoadContext
	{
		public Copy() : base("test copy") { }

		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return File.Exists(path) && !name.Name.StartsWith("Microsoft.") && !name.Name.StartsWith("System.") ? LoadFromAssemblyPath(path) : null;
		}
	}

	/// <summary>True when the test has run in a fresh copy (and passed); false inside that copy.</summary>
	public static bool Enter(object test, [CallerMemberName] string method = null)
	{
		if (AssemblyLoadContext.GetLoadContext(typeof(Isolated).Assembly) != AssemblyLoadContext.Default) return false;
		Assembly tests = new Copy().LoadFromAssemblyPath(typeof(Isolated).Assembly.Location);
		Type type = tests.GetType(test.GetType().FullName);
		try
		{
			type.GetMethod(method).Invoke(Activator.CreateInstance(type), null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	/// <summary>Runs the test's method (public or not, no arguments) in another fresh copy of the program, also
	/// from inside a copy: a restart of the program. Data goes across through AppContext.SetData.</summary>
	public static void Restart(object test, string method)
	{
		Assembly tests = new Copy().LoadFromAssemblyPath(typeof(Isolated).Assembly.Location);
		Type type = tests.GetType(test.GetType().FullName);
		try
		{
			type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(type), null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}
}
