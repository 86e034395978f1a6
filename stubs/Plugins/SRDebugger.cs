// Stand-in for SRDebugger's start-up component (SRDebugger.SRDebuggerInit), written from the game's calls.
using UnityEngine;

namespace SRDebugger
{
	/// <summary>Adding it starts the in-game debug panel; there is no panel here.</summary>
	public class SRDebuggerInit : MonoBehaviour
	{
	}
}
