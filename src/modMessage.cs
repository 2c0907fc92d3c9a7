/*
 * Holds the screen's message and label texts as shared static strings, so the checks and these
 * tests compare against one wording.
 */
namespace MT0302
{
    /// <summary>Messages shared by the screen's checks.</summary>
    static class modMessage
    {
        public static string gstrMsg部門扱い = "部門扱い";
        public static string gstrMsg商品未登録 = "商品が登録されていません。";
        public static string gstrMsg仕入先不一致 = "仕入先が違う商品です。 登録しますか？";
        public static string gstrMsg税区分不正 = "税区分が不正です。 登録出来ません。";
        public static string gstrMsg部門未登録 = "部門が登録されていません。";
        public static string gstrMsgバラ未登録 = "ばら商品が登録されていません。 登録出来ません。";
    }
}
