/*
 * Empty component that only marks a GameObject.
 */
using UnityEngine;

public class ScrollElement : MonoBehaviour
{
}
