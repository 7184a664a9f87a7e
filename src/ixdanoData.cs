/*
 * Exposes stored user settings (current lesson, installed flag and update time) as string
 * properties backed by an xueyingyuDAL key-value store. Every get and set goes straight to the
 * store under a fixed key, with no caching.
 */
namespace NewConceptEnglish
{
    class ixdanoData
    {
        private xueyingyuDAL dal;
        public static string DefaultCurStudyLesson = "0";
        public static string DefaultUpdateTime = "";
        
        private string KeyCurStudyLesson = "CurStudyLesson";
        private string KeyIsInstalled = "IsInstalled";
        private string KeyUpdateTime = "UpdateTime";

        public ixdanoData()
        {
            this.dal = new xueyingyuDAL();
        }

        public string CurStudyLesson
        {
            // Returns DefaultCurStudyLesson, "0", when the store has no value for the key.
            get { return dal.GetUserInfoByKey(KeyCurStudyLesson, DefaultCurStudyLesson); }
            set { dal.SetUserInfoByKey(KeyCurStudyLesson, value); }
        }

        public string IsInstalled
        {
            // Also falls back to DefaultCurStudyLesson, so a missing value reads as "0".
            get { return dal.GetUserInfoByKey(KeyIsInstalled, DefaultCurStudyLesson); }
            set { dal.SetUserInfoByKey(KeyIsInstalled, value); }
        }

        public string UpdateTime
        {
            // Falls back to DefaultUpdateTime, an empty string.
            get { return dal.GetUserInfoByKey(KeyUpdateTime, DefaultUpdateTime); }
            set { dal.SetUserInfoByKey(KeyUpdateTime, value); }
        }
    }
}
