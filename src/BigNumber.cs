public class BigNumber {
    public long BigNum;
    public long Digit;
    /// <summary>
    /// Both parts default to zero and are stored exactly as given.
    /// </summary>
    public BigNumber(long x= 0,long y=0)
    {
        BigNum = x;
        Digit = y;
    }
}
