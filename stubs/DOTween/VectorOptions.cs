// Stand-in for DOTween's plugin options: VectorOptions holds the snapping flag of move tweens.
namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
        public bool snapping;
    }
}
