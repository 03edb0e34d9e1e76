namespace UnityFramework
{
    /// <summary>
    /// The screens UIManager opens. A screen's prefab is "UI" + the name in the bundle "ui/" + the
    /// name in lower case, and its class is "UI" + the name (EUITYPE.Alert → UIAlert) except where
    /// UIManager maps it to the class the code opening it expects.
    /// </summary>
    public enum EUITYPE
    {
        None,
        Alert,
        AnimaCity,
        BindAccount,
        BindInviteCode,
        CoinGet,
        CouponListPage,
        DateChoose,
        Discovery,
        DownloadApk,
        ExperienceActivateTip,
        GM,
        GameOver,
        Guide,
        LearnReport,
        LearningParadise,
        LessonBoxGet,
        LessonManager,
        Loading,
        LoadingSimple,
        Login,
        MainMenu,
        Mall,
        MerchandiseSelect,
        ModeLoading,
        MoreApp,
        MyHeadDress,
        ParentLock,
        PaySetting,
        PermitFailTip,
        PermitGuideTip,
        PermitTip,
        PicBookDescPage,
        PicBookShare,
        PictureBookChoose,
        PlayWithMe,
        Privacy,
        ProgressTip,
        ReStudy,
        Rest,
        ReviewStep,
        SayWithMe,
        Setting,
        Share,
        SpellExperienceChoose,
        SpellLessonChoose,
        SpellStepChoose,
        SpellWithMe,
        StartAd,
        StoreAlert,
        TVFitDemo,
        Task,
        TeenagerLock,
        TipActivity,
        TipAd,
        TipLoading,
        TipPicBookUnlock,
        TipUnlockLesson,
        TipWindow,
        TitleBonus,
        TitleUpgrade,
        Toast,
        TopicExperienceChoose,
        TopicLessonChoose,
        TopicStepChoose,
        UpdateRes,
        UpgradeDialog,
        VideoGuide,
        WordCastle,
        WriteWithMe,
    }

    /// <summary>
    /// The loading screen LoadingManager.Show opens.
    /// </summary>
    public enum LoadingType
    {
        SIMPLE,
    }
}
