/*
 * An empty component that gives plain classes a host for running coroutines.
 */
using UnityEngine;

namespace AppEvents
{
    public class MonoDelegate : MonoBehaviour { }
}
