// Stand-in for Beebyte Obfuscator's marker attributes. They only tell the build-time
// obfuscator what to leave alone, so here they carry nothing.
using System;

namespace Beebyte.Obfuscator
{
	/// <summary>Leaves the marked type or member out of obfuscation.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
	public class SkipAttribute : Attribute { }

	/// <summary>Keeps the name of the marked type or member.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
	public class SkipRenameAttribute : Attribute { }
}
