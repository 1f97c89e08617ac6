// Stand-in for the maker's framework: namespaces the game's files import without using anything in them.
// Each placeholder type below exists only so that its namespace exists (a using of a missing namespace does not compile);
// the root namespace MelriLor exists through MelriLor.Core.

namespace MelriLor.Core.Animation
{
	internal static class NamespacePlaceholder { }
}

namespace MelriLor.Core.Bank
{
	internal static class NamespacePlaceholder { }
}

namespace MelriLor.MissionEditor
{
	internal static class NamespacePlaceholder { }
}

namespace UI.MessageView
{
	internal static class NamespacePlaceholder { }
}
