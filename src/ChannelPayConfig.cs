/// <summary>
/// Holds up to three payment-method slots for one product, each slot spread over a Method id, a
/// Discount and a Name field numbered 1 to 3. GetMethod copies the fields of slot 1, 2 or 3 into a
/// new ChannelPayConfig_Method and returns null for any other index. GetMethodByMethodId checks
/// slot 1, then 2, then 3, and returns the first slot whose Method equals the id, or null if none
/// does. SetMethod writes in the other direction, and an index outside 1 to 3 leaves every slot
/// unchanged. All three pass Name through Clone().ToString(), so the Name of any slot they read,
/// and method.Name in SetMethod, must not be null. IsAvailable is true when at least one slot has a
/// Method id above zero; for example, Method1 = 0 and Method2 = 4 gives true.
/// </summary>
public class ChannelPayConfig
{
    public int ProductId;

    public int DisplayMethodId;

    public int Method1;

    public float Discount1;

    public string Name1;

    public int Method2;

    public float Discount2;

    public string Name2;

    public int Method3;

    public float Discount3;

    public string Name3;

    public ChannelPayConfig_Method GetMethod(int index)
    {
        ChannelPayConfig_Method payMethod = new ChannelPayConfig_Method();

        if (index == 1) {
            payMethod.Method = Method1;
            payMethod.Name = Name1.Clone().ToString();
            payMethod.Discount = Discount1;
            return payMethod;
        }
        else if (index == 2) {
            payMethod.Method = Method2;
            payMethod.Name = Name2.Clone().ToString();
            payMethod.Discount = Discount2;
            return payMethod;
        }
        else if (index == 3) {
            payMethod.Method = Method3;
            payMethod.Name = Name3.Clone().ToString();
            payMethod.Discount = Discount3;
            return payMethod;
        }

        return null;
    }

    public ChannelPayConfig_Method GetMethodByMethodId(int methodId)
    {
        ChannelPayConfig_Method payMethod = new ChannelPayConfig_Method();

        if (methodId == Method1) {
            payMethod.Method = Method1;
            payMethod.Name = Name1.Clone().ToString();
            payMethod.Discount = Discount1;
            return payMethod;
        }
        else if (methodId == Method2) {
            payMethod.Method = Method2;
            payMethod.Name = Name2.Clone().ToString();
            payMethod.Discount = Discount2;
            return payMethod;
        }
        else if (methodId == Method3) {
            payMethod.Method = Method3;
            payMethod.Name = Name3.Clone().ToString();
            payMethod.Discount = Discount3;
            return payMethod;
        }

        return null;
    }

    public void SetMethod(int index, ChannelPayConfig_Method method)
    {
        if (index == 1) {
            Method1 = method.Method;
            Name1 = method.Name.Clone().ToString();
            Discount1 = method.Discount;
        }
        else if (index == 2) {
            Method2 = method.Method;
            Name2 = method.Name.Clone().ToString();
            Discount2 = method.Discount;
        }
        else if (index == 3) {
            Method3 = method.Method;
            Name3 = method.Name.Clone().ToString();
            Discount3 = method.Discount;
        }
    }

    public bool IsAvailable()
    {
        return Method1 > 0 || Method2 > 0 || Method3 > 0;
    }
}

public class ChannelPayConfig_Method
{
    public int Method;

    public float Discount;

    public string Name;
}
