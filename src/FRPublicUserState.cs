/*
 * Holds the public user state, which currently carries only Version, encoded as uppercase hex text
 * with '|' as section separator. Decode reads the first section back, and Validate accepts only a
 * loaded or editor state whose encoding has no separators, is at most 128 characters, and whose
 * Version is CurrentVersion.
 */
using System;
using System.Collections.Generic;

public class FRPublicUserState
{
	public int Version {get; set;}

	public const int CurrentVersion = 0;
	const int NumberOfSeparators = 0;

	private bool m_loaded;

	public FRPublicUserState( )
	{
		Version = 0;
			
		m_loaded = false;
	}

	public override string ToString( )
	{
		string version = IntegerToString(Version);
			
		string publicStateString = version;
			
		return publicStateString;
	}

	public void Decode( string userStateString )
	{
		// Null or empty input leaves the state unloaded and Version unchanged.
		if ( userStateString == null || userStateString.Length == 0 ) 
		{
			m_loaded = false;
			return;
		}

		// Only the first section is read; e.g. "1A|x" sets Version to 26. A first section that is
		// not hex makes int.Parse throw FormatException.
		string[] splitSections = userStateString.Split('|');

		Version = StringToInteger( splitSections[ 0 ] );

		m_loaded = true;
	}

	public void SetValuesFromProfile()
	{
		//values are set when pcube code encodes / decodes state
		m_loaded = true;
	}

	public void SetValuesFromEditor( List<int> values )
	{
		Version = values[0];
	}

	public string IntegerToString( int myInteger )
	{
		// Formats as uppercase hex, e.g. 255 becomes "FF".
		string stringValue = myInteger.ToString("X");
		return stringValue;
	}
	public int StringToInteger( string myString )
	{
		int intValue = int.Parse(myString, System.Globalization.NumberStyles.HexNumber);
		return intValue;
	}

	public bool Validate( bool editorMode = false )
	{
		string decodedString = ToString();

		bool isValidLength = decodedString.Length <= 128;

		//Validate no'|'
		int separatorCount = decodedString.Split('|').Length - 1;
		bool noSeparators = separatorCount == NumberOfSeparators;

		// With Version 0 the encoding is "0": one character and no separators, so it passes once
		// loaded; Version 1 fails because it is not CurrentVersion.
		bool validated = ( m_loaded || editorMode ) &&	
						 ( isValidLength && noSeparators ) &&	 
						 Version == CurrentVersion;

		return validated;
	}
}
