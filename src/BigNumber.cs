/// <summary>
/// Holds one large value as two long fields, BigNum and Digit.
/// </summary>
public class BigNumber {
    public long BigNum;
    public long Digit;
    public BigNumber(long bigNum= 0,long digit=0)
    {
        BigNum = bigNum;
        Digit = digit;
    }
}
