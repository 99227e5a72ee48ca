// Stand-in for the Rewired input plug-in's UI input module: present for the scene's reference; UI input comes from the host.
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : BaseInputModule
    {
    }
}
