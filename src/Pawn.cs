/*
 * Empty component type with no members of its own.
 */
using UnityEngine;

namespace Quarara
{
    public class Pawn : MonoBehaviour
    {
    }
}
