// Stand-in for TMPro.TextMeshPro: a TMP_Text in the world.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
