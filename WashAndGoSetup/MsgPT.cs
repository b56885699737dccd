namespace WashAndGoSetup
{
    /// <summary>
    /// Supplies Portuguese texts for a backup setup page by overriding the text methods of Msg;
    /// each override returns a fixed literal, so code that holds this object as a Msg gets these
    /// strings.
    /// </summary>
    class MsgPT : Msg
    {
        public override string getTitle()
        {
            return "Configurando backups";
        }

        public override string getTitleInfo()
        {
            return "Fazer cópia dos arquivos que serão removidos?";
        }

        public override string getUseBackupInfo()
        {
            return "WashAndGo deve fazer cópia dos arquivos antes de removê-los?";
        }

        public override string getCheckBoxInfo()
        {
            return "Proteger backups do WashAndGo com uma senha";
        }

        /// <summary>
        /// Returns the label for the first password entry; getPasswort2Info below returns the label
        /// that asks for it again.
        /// </summary>
        public override string getPasswortInfo()
        {
            return "Senha:";
        }

        public override string getPasswort2Info()
        {
            return "Repita a senha:";
        }

        public override string getForward()
        {
            return "Próximo";
        }

        public override string getEnterPassword()
        {
            return "Por favor digite uma senha.";
        }

        public override string getBadPasswordRepetition()
        {
            return "Senha incorreta.";
        }
    }
}
