// Namespaces that the project's scripts import but take nothing from (a logging package, a UI pack, the
// editor, Windows-only and math packages, and engine parts not used): declared empty so the imports
// resolve.
namespace Logger { }
namespace Michsky.UI.ModernUIPack { }
namespace UnityEditor { }
namespace UnityEngine.Windows { }
namespace Unity.Mathematics { }
namespace UnityEngine.Assertions { }
namespace UnityEngine.SceneManagement { }
namespace UnityEngine.Localization.Components { }
