/*
 * Keeps a fixed number of bit flags packed into bytes and converts them to and from a hex string.
 * The constructor fixes the byte count, and LoadFromString reuses that count to rebuild the array.
 * GetBit and SetBit address single bits by a 0-based index.
 */
using UnityEngine;
using System.Text;

[System.SerializableAttribute]
public class BitFlag
{
    public int total;

    public byte[] bytes;

    public int bytesTotal;

    public BitFlag( int max , bool ini )
    {
        // max counts bytes, not bits, so max 4 gives 32 flags with indexes 0 to 31.
        total = max * 0x08;
        bytesTotal = max;
        bytes = new byte[ max ];

        byte flg = 0x00;
        if( ini == true )
        {
            flg = 0xFF;
        }
        for( int i = 0 ; i < max ; ++i )
        {
            bytes[i] = flg;
        }
    }

    static readonly string[] NUM16_STR = new string[]{"0","1","2","3","4","5","6","7","8","9","A","B","C","D","E","F"};


    public void LoadFromString( string str , bool ini )
    {
        bytes = new byte[bytesTotal];
        byte flg = 0x00;
        if (ini == true)
        {
            flg = 0xFF;
        }
        for (int i = 0; i < bytesTotal; ++i)
        {
            bytes[i] = flg;
        }

        // Two hex characters fill one byte. With bytesTotal 2, the string "A1" sets bytes[0] to
        // 0xA1 and leaves bytes[1] at the fill value; characters past bytesTotal*2 are ignored.
        for( int i = 0 ; i < str.Length && i < bytesTotal * 2 ; i += 2 )
        {
            bytes[i/2] = (byte)(System.Convert.ToInt32( str.Substring( i , 2 ) , 16 ));
        }

    }

    public bool GetBit( int index )
    {
        // Index 10 falls in byte 1 at bit 2. The range check runs before the array is read, so an
        // out-of-range index returns false.
        int bitI = index / 8;
        int bitS = index % 8;

        if( index < 0 || index >= total )
        {
            return false;
        }
        else if( ( bytes[bitI] & ( 1 << bitS ) ) != 0 )
        {
            return true;
        }
        return false;
    }

    public void SetBit( int index , bool sw )
    {
        int bitI = index / 8;
        int bitS = index % 8;

        if( index < 0 || index >= total )
        {
            return;
        }

        if( sw == true )
        {
            bytes[bitI] |= (byte)( Util.GET_BIT( bitS ) );
        }
        else
        {
            bytes[bitI] &= (byte)( ~Util.GET_BIT( bitS ) );
        }

    }

    public string GetFlagString()
    {
        // Writes each byte as two uppercase hex digits, high nibble first, into the shared builder
        // after clearing it, which gives the format LoadFromString reads back.
        StringBuilder  ret = Util.strBuilder;
        ret.Length = 0;
        for( int i = 0 ; i < bytesTotal ; ++i )
        {
            ret.Append( NUM16_STR[((15 & (bytes[i]>>4)))] );
            ret.Append( NUM16_STR[((15 & bytes[i]))] );
        }

        return  ret.ToString();
    }
}
