// Stand-in for Pixeye's inspector attributes (Foldout only groups fields in the editor).
namespace Pixeye.Unity
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class FoldoutAttribute : System.Attribute
    {
        public FoldoutAttribute(string name, bool foldEverything = false) { }
    }
}
