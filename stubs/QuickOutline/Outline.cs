// Stand-in for Quick Outline (Outline): a renderer, so a plain component whose only state is enabled.
public class Outline : UnityEngine.MonoBehaviour
{
}
