// Stands in for Unity's legacy Standard Assets image effect BlurEffect: a component that keeps its
// settings (iterations, blurSpread, enabled); nothing is rendered here.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
    public int iterations = 3;
    public float blurSpread = 0.6f;
}
