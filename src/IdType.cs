/// <summary>
/// The product id of a ChannelPayConfig that stands for every product.
/// </summary>
public enum IdType
{
    All = 0,
}
