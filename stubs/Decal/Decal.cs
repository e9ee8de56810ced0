// Stand-in for the decal package: Decal, a projected decal's component; nothing is drawn, it keeps its enabled state.
using UnityEngine;

public class Decal : MonoBehaviour
{
}
