// Stand-in for DOTween Pro (the DOTweenAnimation component), written from the game's calls.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>An animation set up in the editor; the game only holds a reference to one.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
    }
}
