// Stands in for the game's server: one payment order, created unpaid and never paid.
namespace GameServer
{
    public class Order
    {
        public string OrderId;
        public string Uid;
        public string DeviceId;
        public string ProductId;
        public string Method;
        public string Channel;
        public string CouponId;
        /// <summary>In cents, less the coupon used.</summary>
        public int Price;
    }
}
