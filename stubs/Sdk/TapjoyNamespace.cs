// Stand-in for the Tapjoy SDK's older namespace, which src/KiipToggle.cs imports and takes nothing from.
// Built with KiipToggle.cs alone (src/Kiip/Kiip.csproj); an empty namespace leaves nothing in an assembly.
namespace Tapjoy
{
}
