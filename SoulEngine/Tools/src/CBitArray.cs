namespace SoulEngine.Tools {

//----------------------------------------------------------------------//
// CBitArray
//----------------------------------------------------------------------//

public class CBitArray
{
//- MEMBER VARIABLES -------------------------------- METHODS

private int m_iBits;

//------------------------------------------------ Constructor

public CBitArray()
{
	m_iBits=0;
}

//------------------------------------------------------- ClearArray
// setzt alle bits auf false

public void ClearArray()
{
	m_iBits=0;
}

//-------------------------------------------------------- GetArray
// holt die ganze Array

public int GetArray()
{
	// Bit 31 is the sign bit, so the value is negative whenever that bit is set.
	return(m_iBits);
}

//-------------------------------------------------------- SetArray
// legt die ganze Array

public void SetArray(int a_iArray)
{
	m_iBits=a_iArray;
}

//---------------------------------------------------------- SetBit
// legt einen bit in der Array fest

public void SetBit(int a_iNumBit,bool a_bValue)
{
	// The bit is cleared first so that false takes effect, then set again if true. C# uses only
	// the low 5 bits of a shift count, so bit 32 addresses bit 0.
	m_iBits&=~(1<<a_iNumBit);
	if (a_bValue==true) m_iBits |=(1<<a_iNumBit);
}

//---------------------------------------------------------- FlipBit
// dreht einen Bit um

public void FlipBit(int a_iNumBit)
{
	m_iBits^=(1<<a_iNumBit);
}

//------------------------------------------------------ SetAllBits

public void SetAllBits(bool a_bValue)
{
	// -1 has all 32 bits set.
	if (a_bValue==true) m_iBits=-1;
	else m_iBits=0;
}

//------------------------------------------------------ FlipAllBits
// dreht alle bits um

public void FlipAllBits()
{
	m_iBits=~m_iBits;
}

//--------------------------------------------------------- GetBit

public bool GetBit(int a_iNumBit)
{
	return (((m_iBits & (1<<a_iNumBit))==0)?false:true);
}

//-------------------------------------------------------- IsBitTrue

public bool IsBitTrue(int a_iNumBit)
{
	return(((m_iBits & (1<<a_iNumBit))==0)?false:true);
}

//------------------------------------------------------ IsBitFalse

public bool IsBitFalse(int a_iNumBit)
{
	return(((m_iBits & (1<<a_iNumBit))==0)?true:false);
}

//------------------------------------------------ IsBitArrayTrue

public bool IsBitArrayTrue()
{
	// True when at least one bit is set, not only when all of them are.
	return((m_iBits==0)?false:true);
}

//----------------------------------------------- IsBitArrayFalse

public bool IsBitArrayFalse()
{
	// True only when every bit is clear.
	return((m_iBits==0)?true:false);
}

};
}
