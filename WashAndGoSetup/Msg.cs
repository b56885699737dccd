namespace WashAndGoSetup
{
    /// <summary>
    /// The texts of the backup setup dialog; each language supplies them in a subclass.
    /// </summary>
    abstract class Msg
    {
        public abstract string getTitle();

        public abstract string getTitleInfo();

        public abstract string getUseBackupInfo();

        public abstract string getCheckBoxInfo();

        public abstract string getPasswortInfo();

        public abstract string getPasswort2Info();

        public abstract string getForward();

        public abstract string getEnterPassword();

        public abstract string getBadPasswordRepetition();
    }
}
