/// <summary>
/// 支付入口。The member name is sent to the server as the order's channel
/// (ProxyNetData.InitPaymentRequset), so names stay as the callers spell them.
/// </summary>
public enum EPAYMENTENTERWAY
{
    UnKnow,
    BuyMainMenu,                //首页_购买课程
    BuyParents,                 //家长中心_购买课程
    BuyCouponListPage,          //优惠券列表
    BuyLessonChoose_Upgrade,    //升级弹窗_课程页
    BuyPictureBookShare,        //绘本馆_分享解锁弹窗_升级按钮
    BuyPictureBook_Upgrade,     //升级弹窗_绘本馆
    BuyGameRoom_Upgrade,        //升级弹窗_益智游戏屋
    UpgradeAlert_None,          //升级弹窗_课程页（未购买）
    UpgradeALert_Exp,           //升级弹窗_体验课页面
    UpgradeALert_ClassA,        //升级弹窗_课程页（已购买主题课）
    UpgradeALert_ClassB,        //升级弹窗_课程页（已购买自然拼读）
}
