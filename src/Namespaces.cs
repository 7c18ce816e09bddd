// Namespaces that some scripts import (using Dxxx; using Utils; using DataTable; using SkillLib;)
// although nothing in them is used any more. C# only knows a namespace that holds a type, so each
// keeps an empty marker.

namespace Dxxx
{
	internal static class NamespaceMarker
	{
	}
}

namespace Utils
{
	internal static class NamespaceMarker
	{
	}
}

namespace DataTable
{
	internal static class NamespaceMarker
	{
	}
}

namespace SkillLib
{
	internal static class NamespaceMarker
	{
	}
}
