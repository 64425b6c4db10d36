// Part of the Unity engine stand-in: lines its children up in a row.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        // Layout is not rebuilt in the stand-in: children keep the positions they are given.
        public override void SetLayoutHorizontal() { }
    }
}
