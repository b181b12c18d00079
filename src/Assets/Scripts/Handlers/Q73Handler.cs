/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;

namespace Assets.Scripts.Handlers
{
public class Q73Handler : MonoBehaviour
{
}
}
