// Stand-in for DOTween's Ease (DG.Tweening): the eases the files name.
namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
        InQuart,
        OutQuart
    }
}
