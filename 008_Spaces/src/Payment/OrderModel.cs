namespace Spaces.Payment
{
	/// <summary>
	/// Stored codes are 1 for awaiting payment and 8 for finished; the gap means other numbers need
	/// not mean a status.
	/// </summary>
	public enum OrderStatus
	{
        /// <summary>
        /// 待付款
        /// </summary>
        WaitPayment = 1,
        /// <summary>
        /// 完成
        /// </summary>
        Finished = 8
	}

	public enum PaymentType
	{
        /// <summary>
        /// None is 0, the enum default, so an unset payment type reads as None.
        /// </summary>
        None = 0,
		/// <summary>
		/// Alipay
		/// </summary>
		Alipay = 1
	}

	/// <summary>
	/// NoSet is 0, the default of an unset field.
	/// </summary>
	public enum BindDomainType
	{
        /// <summary>
        /// 尚未设置
        /// </summary>
		NoSet = 0,
		/// <summary>
		/// 独立注册一个新域名
		/// </summary>
		NewReg = 1,
		/// <summary>
		/// 绑定一个已经存在的域名
		/// </summary>
		Exists = 2
	}

	/// <summary>
	/// VIP is 1 and Domain is 8; keep these persisted numbers unchanged.
	/// </summary>
	public enum ServiceType
	{
		VIP = 1,
		Domain = 8
	}
}
