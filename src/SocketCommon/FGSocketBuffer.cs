/*
 * Serializes game packet data into one shared byte buffer and reads it back, using a write cursor
 * for packing and a read cursor for extraction. Both cursors count from the start of the packet,
 * so the header area before RawPacketManager.GetPacketBodyIndex() stays reserved. Each composite
 * PackToBuffer writes its fields in a fixed order through the scalar, string, byte-array and
 * collection overloads, and the matching ExtractFromBuffer must read them back in the same order.
 * Strings, byte arrays and collections carry a 4-byte count prefix. After the body is packed,
 * PackHeaderToBuffer may encrypt it and writes size, level, type and command code at offset 0 of
 * the packet's raw buffer; on receipt, ExtractHeaderFromBuffer reads those fields and may decrypt
 * the body before extraction begins.
 */
using System;
using System.Collections.Generic;


namespace SocketCommon {
/// <summary>
/// One instance holds a single packet buffer and two independent cursors. Packing advances only the
/// write cursor and extraction advances only the read cursor, so a filled buffer can be read back
/// after ClearReadBufferIndex.
/// </summary>
public class FGSocketBuffer {

	/// <summary>
	/// Stays null until ClearBuffer allocates it as a byte array of
	/// PacketConstants.MaxPacketBodySize bytes; GetBuffer and the implicit conversion cast it back
	/// to byte[].
	/// </summary>
	public Array m_buffer;

	/// <summary>
	/// Both cursors are absolute offsets into m_buffer, header area included. They start at 0, and
	/// only ClearReadBufferIndex and ClearWriteBufferIndex move them to the body start. If that
	/// start is above 0, any pack or extract call made before ClearBuffer or InitFGSocketBuffer
	/// throws the index error.
	/// </summary>
	private int m_readBufferIndex = 0;
	public int m_writeBufferIndex = 0;

	/// <summary>
	/// Writes a1, a2 and a3 in that order and returns the write cursor after a3; the first field's
	/// result replaces the cursor value read at the start.
	/// </summary>
	public int PackToBuffer( testStruct1 t1 ) {
		int iRet = GetWriteBufferIndex();
		
		iRet = PackToBuffer( t1.a1 );
		iRet = PackToBuffer( t1.a2 );
		iRet = PackToBuffer( t1.a3 );

		return iRet;
	} 

	/// <summary>
	/// Reads a1, a2 and a3 in packing order and returns the read cursor after a3; the starting
	/// value is overwritten by the first field's result.
	/// </summary>
	public int ExtractFromBuffer( ref testStruct1 _outEle ) {
		int iRet = GetWriteBufferIndex();

		iRet = ExtractFromBuffer( ref _outEle.a1 );
		iRet = ExtractFromBuffer( ref _outEle.a2 );
		iRet = ExtractFromBuffer( ref _outEle.a3 );

		return iRet;
	} 

	/// <summary>
	/// Writes stringNum as stored, then each string in stringList. The count is not taken from the
	/// list, and the reader loops stringNum times, so the two only line up when they agree.
	/// Example: stringNum 2 with ["a","bc"] writes the count, then 4+1 and 4+2 bytes. A null or
	/// empty list writes just the count and returns the cursor after it.
	/// </summary>
	public int PackToBuffer( FGStringArray t1 ) {
		int iRet = GetWriteBufferIndex();

		iRet = PackToBuffer( t1.stringNum );
		if(t1.stringList == null)
			return iRet;

		if(t1.stringList.Count <= 0)
			return iRet;

		foreach( string _ele in t1.stringList ) {
			iRet = PackToBuffer( _ele );
		} 
		return iRet;
	} 

	/// <summary>
	/// Reads stringNum, then exactly that many strings. A count of zero or less returns early and
	/// leaves any existing stringList as it was; otherwise stringList is replaced by a new list.
	/// </summary>
	public int ExtractFromBuffer( ref FGStringArray _outEle ) {
		int iRet = GetWriteBufferIndex();

		iRet = ExtractFromBuffer( ref _outEle.stringNum );
		if(_outEle.stringNum <= 0 )
			return iRet;

		_outEle.stringList = new List<string>( );
		
		for ( int i = 0; i < _outEle.stringNum; i++ ) {
			string _ele = string.Empty;
			iRet = ExtractFromBuffer( ref _ele );
			_outEle.stringList.Add( _ele );
		}

		return iRet;
	} 

	/// <summary>
	/// Packs the five server fields in a fixed order; ExtractFromBuffer(ref FGServerInfo) reads
	/// them in the same order.
	/// </summary>
	public int PackToBuffer( FGServerInfo t1 ) {
		int iRet = GetWriteBufferIndex();

		iRet = PackToBuffer( t1.serverID );
		iRet = PackToBuffer( t1.currentServerCPU );
		iRet = PackToBuffer( t1.currentServerRam );
		iRet = PackToBuffer( t1.currentServerRoomNum );
		iRet = PackToBuffer( t1.currentServerUserNum );

		return iRet;
	} 

	public int ExtractFromBuffer( ref FGServerInfo _outEle ) {
		int iRet = GetWriteBufferIndex();

		iRet = ExtractFromBuffer( ref _outEle.serverID );
		iRet = ExtractFromBuffer( ref _outEle.currentServerCPU );
		iRet = ExtractFromBuffer( ref _outEle.currentServerRam );
		iRet = ExtractFromBuffer( ref _outEle.currentServerRoomNum );
		iRet = ExtractFromBuffer( ref _outEle.currentServerUserNum );

		return iRet;
	} 

	/// <summary>
	/// Same pattern as the string array: serverInfoListNum as stored, then each entry through
	/// PackToBuffer(FGServerInfo). A null or empty list writes just the count.
	/// </summary>
	public int PackToBuffer( FGServerInfoList t1 ) {
		int iRet = GetWriteBufferIndex();

		iRet = PackToBuffer( t1.serverInfoListNum );
		if(t1.serverInfoList == null)
			return iRet;

		if(t1.serverInfoList.Count <= 0)
			return iRet;

		foreach( FGServerInfo _ele in t1.serverInfoList ) {
			iRet = PackToBuffer( _ele );
		} 
		return iRet;
	} 

	/// <summary>
	/// Reads serverInfoListNum entries into a new list. A non-positive count returns early without
	/// touching serverInfoList.
	/// </summary>
	public int ExtractFromBuffer( ref FGServerInfoList _outEle ) {
		int iRet = GetWriteBufferIndex();

		iRet = ExtractFromBuffer( ref _outEle.serverInfoListNum );
		if(_outEle.serverInfoListNum <= 0 )
			return iRet;

		_outEle.serverInfoList = new List<FGServerInfo>( );
		
		for ( int i = 0; i < _outEle.serverInfoListNum; i++ ) {
			FGServerInfo _ele = new FGServerInfo(  );
			iRet = ExtractFromBuffer( ref _ele );
			_outEle.serverInfoList.Add( _ele );
		}

		return iRet;
	} 

	/// <summary>
	/// testStruct1 is nested first, so t1's three fields come before b1, b2 and b3 in the byte
	/// stream.
	/// </summary>
	public int PackToBuffer( testStruct2 t2 ) {
		int iRet = GetWriteBufferIndex();
		
		iRet = PackToBuffer( t2.t1 );
		iRet = PackToBuffer( t2.b1 );
		iRet = PackToBuffer( t2.b2 );
		iRet = PackToBuffer( t2.b3 );

		return iRet;
	} 

	/// <summary>
	/// Reads t1's fields before b1 to b3, matching the packing order.
	/// </summary>
	public int ExtractFromBuffer( ref testStruct2 _outEle ) {
		int iRet = GetWriteBufferIndex();

		iRet = ExtractFromBuffer( ref _outEle.t1 );
		iRet = ExtractFromBuffer( ref _outEle.b1 );
		iRet = ExtractFromBuffer( ref _outEle.b2 );
		iRet = ExtractFromBuffer( ref _outEle.b3 );

		return iRet;
	} 

	/// <summary>
	/// Twelve fields in a fixed order, ending with PlayerList. PlayerList goes through whichever
	/// collection overload matches its type and so carries its own count prefix.
	/// </summary>
	public int PackToBuffer( MultiGameRoomStruct _ele ) {
		int iRet = GetWriteBufferIndex();

		iRet = PackToBuffer( _ele.RoomOwner_oid );
		iRet = PackToBuffer( _ele.RoomOwner_Nickname );
		iRet = PackToBuffer( _ele.RoomOwner_UnittableIndex );
		iRet = PackToBuffer( _ele.RoomOwner_TeamEmblem );
		iRet = PackToBuffer( _ele.Channel_ID );
		iRet = PackToBuffer( _ele.Roompasswd_Num );
		iRet = PackToBuffer( _ele.RoomKey );
		iRet = PackToBuffer( _ele.GameStageId );
		iRet = PackToBuffer( _ele.RoomState );
		iRet = PackToBuffer( _ele.ServerIPaddr );
		iRet = PackToBuffer( _ele.ServerPort );
		iRet = PackToBuffer( _ele.PlayerList );
		return iRet;
	} 

	/// <summary>
	/// Must stay in step with PackToBuffer(MultiGameRoomStruct). Adding or reordering a field on
	/// one side only shifts every later read.
	/// </summary>
	public int ExtractFromBuffer( ref MultiGameRoomStruct _outEle ) {
		int iRet = GetReadBufferIndex();

		iRet = ExtractFromBuffer( ref _outEle.RoomOwner_oid );
		iRet = ExtractFromBuffer( ref _outEle.RoomOwner_Nickname );
		iRet = ExtractFromBuffer( ref _outEle.RoomOwner_UnittableIndex );
		iRet = ExtractFromBuffer( ref _outEle.RoomOwner_TeamEmblem );
		iRet = ExtractFromBuffer( ref _outEle.Channel_ID );
		iRet = ExtractFromBuffer( ref _outEle.Roompasswd_Num );
		iRet = ExtractFromBuffer( ref _outEle.RoomKey );
		iRet = ExtractFromBuffer( ref _outEle.GameStageId );
		iRet = ExtractFromBuffer( ref _outEle.RoomState );
		iRet = ExtractFromBuffer( ref _outEle.ServerIPaddr );
		iRet = ExtractFromBuffer( ref _outEle.ServerPort );
		iRet = ExtractFromBuffer( ref _outEle.PlayerList );

		return iRet;
	} 

	/// <summary>
	/// Writes the element count as a 4-byte int (0 for a null list), then each player. Example: two
	/// players give a 4-byte count of 2 followed by both encodings. Returns the write cursor after
	/// the last byte written.
	/// </summary>
	public int PackToBuffer( List<MultiGameRoomPlayerStruct> _ele ) {
		int _listNum = 0;
		if(_ele == null) 
			_listNum = 0;
		else 
			_listNum = _ele.Count;

		byte[] buf = BitConverter.GetBytes( _listNum );
		int beforeWriteIndex = GetWriteBufferIndex();
		// This check covers the 4-byte count; each element's own scalar and string writes run
		// their own checks.
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length ); 

		if( _listNum <= 0 )
			return AddWriteBufferIndex( buf.Length );

		int iRet = AddWriteBufferIndex( buf.Length );
		foreach( MultiGameRoomPlayerStruct _element in _ele ) {
			iRet = PackToBuffer( _element );
		} 
		return iRet;
	} 

	/// <summary>
	/// Reads a 4-byte count. For a positive count, CheckListNum rejects counts larger than the
	/// bytes left, then players are appended. An existing list is appended to, not cleared, and a
	/// count of zero or less leaves it untouched.
	/// </summary>
	public int ExtractFromBuffer( ref List<MultiGameRoomPlayerStruct> _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		int _listNum = BitConverter.ToInt32( GetBuffer(), beforeReadIndex ); 
		int iRet = AddReadBufferIndex( BitConverter.GetBytes( _listNum ).Length );

		if( _listNum <= 0 )
			return iRet;

		CheckListNum( _listNum );

		if(_outEle == null)
			_outEle = new List<MultiGameRoomPlayerStruct>();

		for( int i = 0; i < _listNum; i++ ) {
			MultiGameRoomPlayerStruct _ele = new MultiGameRoomPlayerStruct(); ; 
			iRet = ExtractFromBuffer( ref _ele );
			_outEle.Add( _ele);
		} 
		return iRet;
	} 

	/// <summary>
	/// Array form of the player list, with the same byte layout as the List overload; a null array
	/// counts as 0.
	/// </summary>
	public int PackToBuffer( MultiGameRoomPlayerStruct[] _ele ) {
		int _listNum = 0;
		if(_ele == null) 
			_listNum = 0;
		else 
			_listNum = _ele.Length;

		byte[] buf = BitConverter.GetBytes( _listNum );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length ); 

		if( _listNum <= 0 )
			return AddWriteBufferIndex( buf.Length );

		int iRet = AddWriteBufferIndex( buf.Length );
		for( int i = 0; i < _listNum; i++ ) {
			iRet = PackToBuffer( _ele[i] );
		} 
		return iRet;
	} 

	/// <summary>
	/// Reads the same layout into an array. A null array is allocated at the full count read, and
	/// the decoding loop is capped at four elements.
	/// </summary>
	public int ExtractFromBuffer( ref MultiGameRoomPlayerStruct[] _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		int _listNum = BitConverter.ToInt32( GetBuffer(), beforeReadIndex ); 
		int iRet = AddReadBufferIndex( BitConverter.GetBytes( _listNum ).Length );

		if( _listNum <= 0 )
			return iRet;

		CheckListNum( _listNum );

		if(_outEle == null)
			_outEle = new MultiGameRoomPlayerStruct[_listNum];

		if(_listNum > 4) {
			_listNum = 4;
		}

		for( int i = 0; i < _listNum; i++ ) {
			MultiGameRoomPlayerStruct _ele = new MultiGameRoomPlayerStruct(); ;
			iRet = ExtractFromBuffer( ref _ele );
			_outEle[i] = _ele;
		} 
		return iRet;
	} 

	/// <summary>
	/// Writes the five player fields in a fixed order, each through the overload matching its type;
	/// the reader below follows the same order.
	/// </summary>
	public int PackToBuffer( MultiGameRoomPlayerStruct _ele ) {
		int iRet = GetWriteBufferIndex();

		iRet = PackToBuffer( _ele.RoomPlayer_oid );
		iRet = PackToBuffer( _ele.RoomPlayer_Nickname );
		iRet = PackToBuffer( _ele.RoomPlayer_Unit1 );
		iRet = PackToBuffer( _ele.RoomPlayer_Unit2 );
		iRet = PackToBuffer( _ele.RoomPlayer_TeamEmblem );
		return iRet;
	} 

	public int ExtractFromBuffer( ref MultiGameRoomPlayerStruct _outEle ) {
		int iRet = GetReadBufferIndex();

		iRet = ExtractFromBuffer( ref _outEle.RoomPlayer_oid );
		iRet = ExtractFromBuffer( ref _outEle.RoomPlayer_Nickname );
		iRet = ExtractFromBuffer( ref _outEle.RoomPlayer_Unit1 );
		iRet = ExtractFromBuffer( ref _outEle.RoomPlayer_Unit2 );
		iRet = ExtractFromBuffer( ref _outEle.RoomPlayer_TeamEmblem );

		return iRet;
	} 

	/// <summary>
	/// Twelve unit fields in a fixed order; ExtractFromBuffer(ref
	/// MultiGameRoomPlayerUnitInfoStruct) must read them in the same sequence.
	/// </summary>
	public int PackToBuffer( MultiGameRoomPlayerUnitInfoStruct _ele ) {
		int iRet = GetWriteBufferIndex();

		iRet = PackToBuffer( _ele.unit_oid );
		iRet = PackToBuffer( _ele.unit_table_index );
		iRet = PackToBuffer( _ele.unit_total_exp );
		iRet = PackToBuffer( _ele.unit_level );
		iRet = PackToBuffer( _ele.unit_awake_level );
		iRet = PackToBuffer( _ele.unit_level_upgrade );
		iRet = PackToBuffer( _ele.unit_luck_point );
		iRet = PackToBuffer( _ele.boost_attack );
		iRet = PackToBuffer( _ele.boost_distance );
		iRet = PackToBuffer( _ele.boost_hp );
		iRet = PackToBuffer( _ele.ultimateskill );
		iRet = PackToBuffer( _ele.ultimateskill_exp );
		return iRet;
	} 

	public int ExtractFromBuffer( ref MultiGameRoomPlayerUnitInfoStruct _outEle ) {
		int iRet = GetReadBufferIndex();

		iRet = ExtractFromBuffer( ref _outEle.unit_oid );
		iRet = ExtractFromBuffer( ref _outEle.unit_table_index );
		iRet = ExtractFromBuffer( ref _outEle.unit_total_exp );
		iRet = ExtractFromBuffer( ref _outEle.unit_level );
		iRet = ExtractFromBuffer( ref _outEle.unit_awake_level );
		iRet = ExtractFromBuffer( ref _outEle.unit_level_upgrade );
		iRet = ExtractFromBuffer( ref _outEle.unit_luck_point );
		iRet = ExtractFromBuffer( ref _outEle.boost_attack );
		iRet = ExtractFromBuffer( ref _outEle.boost_distance );
		iRet = ExtractFromBuffer( ref _outEle.boost_hp );
		iRet = ExtractFromBuffer( ref _outEle.ultimateskill );
		iRet = ExtractFromBuffer( ref _outEle.ultimateskill_exp );

		return iRet;
	} 

	/// <summary>
	/// Resetting to the body start rather than 0 keeps extraction from reading header bytes as body
	/// data; every extract overload throws if the cursor sits below this point.
	/// </summary>
	public void ClearReadBufferIndex() {
		m_readBufferIndex = RawPacketManager.GetPacketBodyIndex();
	}

	/// <summary>
	/// The write cursor restarts at the body start, so packing never overwrites the header area
	/// that PackHeaderToBuffer fills at offset 0.
	/// </summary>
	public void ClearWriteBufferIndex() {
		m_writeBufferIndex = RawPacketManager.GetPacketBodyIndex();
	}

	public int GetReadBufferIndex() {
		return m_readBufferIndex;
	}

	public int GetWriteBufferIndex() {
		return m_writeBufferIndex;
	}

	/// <summary>
	/// Advances and returns the new cursor. Extract overloads return this value, so callers see the
	/// offset just past what they read.
	/// </summary>
	public int AddReadBufferIndex( int _add ) {
		m_readBufferIndex += _add;
		return m_readBufferIndex;
	}

	/// <summary>
	/// Packing overloads return this value, the offset just past the bytes written.
	/// </summary>
	public int AddWriteBufferIndex( int _add ) {
		m_writeBufferIndex += _add;
		return m_writeBufferIndex;
	}

	/// <summary>
	/// Allocates the MaxPacketBodySize byte array on first use, then, under a lock on its SyncRoot,
	/// resets both cursors to the body start. Any nonzero _fillnull also zeroes every byte; with
	/// the default 0, old bytes stay until later packing overwrites them.
	/// </summary>
	public void ClearBuffer( int _fillnull = 0 ) {
		if ( m_buffer == null ) {
			m_buffer = Array.CreateInstance( typeof( byte ), PacketConstants.MaxPacketBodySize );
		}

		lock ( m_buffer.SyncRoot ) {
			ClearReadBufferIndex();
			ClearWriteBufferIndex();

			if ( _fillnull != 0 ) {
				Array.Clear( m_buffer, 0, m_buffer.Length );
			}
		}
	}

	/// <summary>
	/// Same as ClearBuffer(0): allocates if needed and resets the cursors without zeroing.
	/// </summary>
	public void InitFGSocketBuffer() {
		ClearBuffer( 0 );
	}

	/// <summary>
	/// The cast yields the same array m_buffer refers to, so writes through the result change this
	/// buffer.
	/// </summary>
	public byte[] GetBuffer() {
		return ( byte[] )m_buffer;
	}

	/// <summary>
	/// Encrypts the packed body range from the body start up to the write cursor of _packetBuffer.
	/// It then stores the ciphertext back into this buffer from the body start and moves the write
	/// cursor to its end. Example: body start B and write cursor B+10 encrypt 10 bytes; if the
	/// result is 16 bytes, the write cursor ends at B+16. The read cursor is also reset to the body
	/// start.
	/// </summary>
	public byte[] EncryptBytes( byte[] _packetBuffer ) {
		byte[] encryptBytes = null;
		ClearReadBufferIndex();
		int startIdx = GetReadBufferIndex();
		int lastIdx = GetWriteBufferIndex();
		int pkarraySize = lastIdx - startIdx;
		encryptBytes = FGEncryptHelper.EncryptBytes( _packetBuffer, startIdx, pkarraySize );

		ClearWriteBufferIndex();
		int beforeWriteIndex = GetWriteBufferIndex();
		// The check uses the ciphertext length, since that, not the packed length, is what gets
		// copied.
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + encryptBytes.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( encryptBytes, 0, GetBuffer(), beforeWriteIndex, encryptBytes.Length );
		AddWriteBufferIndex( encryptBytes.Length );
		return encryptBytes;
	}

	/// <summary>
	/// Decrypts _packetBuffer from the body start up to _packEleSize, the full packet size taken
	/// from the header, and returns the plaintext without copying it anywhere. The read cursor is
	/// reset to the body start. Example: size 50 with body start B decrypts 50 − B bytes.
	/// </summary>
	public byte[] DecryptBytes( byte[] _packetBuffer, int _packEleSize ) {
		byte[] encryptBytes = null;
		ClearReadBufferIndex();
		int startIdx = GetReadBufferIndex();
		int lastIdx = _packEleSize;
		int pkarraySize = lastIdx - startIdx;
		encryptBytes = FGEncryptHelper.DecryptBytes( _packetBuffer, startIdx, pkarraySize );
		return encryptBytes;
	}

	/// <summary>
	/// Call after the body is packed. The size written is the final write cursor, which counts
	/// header and body bytes because the cursor is an absolute offset. If bit 0x04 of m_byType is
	/// set, the body is encrypted first. The header goes to offset 0 of the packet's raw buffer as
	/// a 2-byte size, a level byte, a type byte and the cmdCode bytes; the method returns 0.
	/// </summary>
	public int PackHeaderToBuffer( PacketBase _packet ) {
		byte[] buf = ( byte[] )_packet.rawPacket.GetBuffer();
		byte[] cmdCode = BitConverter.GetBytes( _packet.cmdCode );

		UInt16 byPakcetSize = ( UInt16 )GetWriteBufferIndex();
		int encryptBit = _packet.rawPacketHeader.m_byType & ( 0x04 );


		if ( encryptBit > 0 ) {
			EncryptBytes( buf );
		}

		// Taken after the optional encryption so the size matches the bytes now in the buffer;
		// offsets above 65535 would wrap in the UInt16 cast.
		byPakcetSize = ( UInt16 )GetWriteBufferIndex();
		byte[] bpakcetSize = BitConverter.GetBytes( byPakcetSize );
		int startPackHeaderIndex = 0;

		Array.Copy( bpakcetSize, 0, buf, startPackHeaderIndex, bpakcetSize.Length );
		startPackHeaderIndex += ( UInt16 )bpakcetSize.Length;

		if ( _packet.rawPacketHeader == null ) {
			throw new Exception( "Not Init packetHeader" );
		}

		buf[ startPackHeaderIndex ] = _packet.rawPacketHeader.m_byLevel;
		startPackHeaderIndex += sizeof( byte );
		buf[ startPackHeaderIndex ] = _packet.rawPacketHeader.m_byType;
		startPackHeaderIndex += sizeof( byte );

		Array.Copy( cmdCode, 0, buf, startPackHeaderIndex, cmdCode.Length );

		// Stored back so the header object matches the size just written.
		_packet.rawPacketHeader.m_nPacketSize = byPakcetSize;
		return 0;
	}

	/// <summary>
	/// Every scalar pack overload below follows this pattern. It takes the BitConverter bytes (1
	/// for bool), refuses to write below the body start or past MaxPacketBodySize, copies them at
	/// the write cursor and returns the advanced cursor. Example: with the cursor at B, packing an
	/// int writes 4 bytes and returns B+4.
	/// </summary>
	public int PackToBuffer( bool _ele ) {
		byte[] buf = BitConverter.GetBytes( _ele );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		return AddWriteBufferIndex( buf.Length );
	}

	/// <summary>
	/// BitConverter encodes a char as 2 bytes.
	/// </summary>
	public int PackToBuffer( char _ele ) {
		byte[] buf = BitConverter.GetBytes( _ele );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		return AddWriteBufferIndex( buf.Length );
	}

	/// <summary>
	/// A double takes 8 bytes.
	/// </summary>
	public int PackToBuffer( double _ele ) {
		byte[] buf = BitConverter.GetBytes( _ele );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		return AddWriteBufferIndex( buf.Length );
	}

	public int PackToBuffer( short _ele ) {
		byte[] buf = BitConverter.GetBytes( _ele );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		return AddWriteBufferIndex( buf.Length );
	}

	public int PackToBuffer( int _ele ) {
		byte[] buf = BitConverter.GetBytes( _ele );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		return AddWriteBufferIndex( buf.Length );
	}

	/// <summary>
	/// A long takes 8 bytes.
	/// </summary>
	public int PackToBuffer( long _ele ) {
		byte[] buf = BitConverter.GetBytes( _ele );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		return AddWriteBufferIndex( buf.Length );
	}

	public int PackToBuffer( float _ele ) {
		byte[] buf = BitConverter.GetBytes( _ele );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		return AddWriteBufferIndex( buf.Length );
	}

	/// <summary>
	/// An unsigned 16-bit value takes 2 bytes, the same width used for the header size.
	/// </summary>
	public int PackToBuffer( UInt16 _ele ) {
		byte[] buf = BitConverter.GetBytes( _ele );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		return AddWriteBufferIndex( buf.Length );
	}

	public int PackToBuffer( UInt32 _ele ) {
		byte[] buf = BitConverter.GetBytes( _ele );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		return AddWriteBufferIndex( buf.Length );
	}

	public int PackToBuffer( UInt64 _ele ) {
		byte[] buf = BitConverter.GetBytes( _ele );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		return AddWriteBufferIndex( buf.Length );
	}

	/// <summary>
	/// Writes a 4-byte UTF-8 byte count followed by the bytes. Null and empty strings both encode
	/// as a count of 0 alone, and the reader returns string.Empty for either. The bounds check
	/// covers the prefix and the bytes together. Example: "héllo" is 6 UTF-8 bytes, so 10 bytes are
	/// written.
	/// </summary>
	public int PackToBuffer( string _ele ) {
		byte[] byteElement = null;
		byte[] bytes = null;
		int arraySize = 0;
		int stringSize = 0;
		if ( _ele == null ) {
			byteElement = null;
			bytes = null;
			arraySize = 0;
			stringSize = 0;
		} else {
			byteElement = System.Text.Encoding.UTF8.GetBytes( _ele );
			bytes = System.Text.Encoding.Convert( System.Text.Encoding.UTF8, System.Text.Encoding.UTF8, byteElement );
			stringSize = bytes.Length;
			arraySize = bytes.Length;
		}
		byte[] buf = BitConverter.GetBytes( stringSize );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + arraySize + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		if ( stringSize <= 0 )
			return AddWriteBufferIndex( buf.Length );

		beforeWriteIndex = AddWriteBufferIndex( buf.Length );
		Array.Copy( bytes, 0, GetBuffer(), beforeWriteIndex, arraySize );
		return AddWriteBufferIndex( arraySize );
	}


	/// <summary>
	/// Same layout as strings: a 4-byte length, then the raw bytes. A null array writes a length of
	/// 0 and nothing else.
	/// </summary>
	public int PackToBuffer( byte[] _ele ) {
		byte[] bytes = null;
		int arraySize = 0;
		if ( _ele == null ) {
			arraySize = 0;
		} else {
			arraySize = _ele.Length;
			bytes = _ele;
		}
		byte[] buf = BitConverter.GetBytes( arraySize );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length );
		if ( arraySize <= 0 )
			return AddWriteBufferIndex( buf.Length );

		beforeWriteIndex = AddWriteBufferIndex( buf.Length );
		Array.Copy( bytes, 0, GetBuffer(), beforeWriteIndex, arraySize );
		return AddWriteBufferIndex( arraySize );
	}

	/// <summary>
	/// Count-prefixed list of testStruct2 with the same layout as the player list; a null list
	/// counts as 0.
	/// </summary>
	public int PackToBuffer( List<testStruct2> _ele ) {
		int _listNum = 0;
		if(_ele == null) 
			_listNum = 0;
		else 
			_listNum = _ele.Count;

		byte[] buf = BitConverter.GetBytes( _listNum );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length ); 

		if( _listNum <= 0 )
			return AddWriteBufferIndex( buf.Length );

		int iRet = AddWriteBufferIndex( buf.Length );
		foreach( testStruct2 _element in _ele ) {
			iRet = PackToBuffer( _element );
		} 
		return iRet;
	} 

	/// <summary>
	/// Count-prefixed ints: a 4-byte count followed by 4 bytes per element, so [7, 9] takes 12
	/// bytes.
	/// </summary>
	public int PackToBuffer( List<int> _ele ) {
		int _listNum = 0;
		if(_ele == null) 
			_listNum = 0;
		else 
			_listNum = _ele.Count;

		byte[] buf = BitConverter.GetBytes( _listNum );
		int beforeWriteIndex = GetWriteBufferIndex();
		if ( ( beforeWriteIndex < RawPacketManager.GetPacketBodyIndex() ) || ( beforeWriteIndex + buf.Length > PacketConstants.MaxPacketBodySize ) ) {
			throw new Exception( "bufferwriteIndex Error" );
		}
		Array.Copy( buf, 0, GetBuffer(), beforeWriteIndex, buf.Length ); 

		if( _listNum <= 0 )
			return AddWriteBufferIndex( buf.Length );

		int iRet = AddWriteBufferIndex( buf.Length );
		foreach( int _element in _ele ) {
			iRet = PackToBuffer( _element );
		} 
		return iRet;
	} 

	/// <summary>
	/// Reads the header from offset 0 of this buffer in the order PackHeaderToBuffer writes it:
	/// 2-byte size, level, type, then a 4-byte command code. The size is returned and also passed
	/// back through _packEleSize. A missing rawPacketHeader is created rather than treated as an
	/// error.
	/// </summary>
	public int ExtractHeaderFromBuffer( PacketBase _packet, ref int _packEleSize ) {
			if ( _packet.rawPacketHeader == null ) {
			_packet.rawPacketHeader = new RawPacketHeader();
		}

		int readBufferIndex = 0;
		byte[] buf = GetBuffer();

		_packet.rawPacketHeader.m_nPacketSize	= BitConverter.ToUInt16( buf, readBufferIndex );
		readBufferIndex += BitConverter.GetBytes( _packet.rawPacketHeader.m_nPacketSize ).Length;
		_packEleSize 							= _packet.rawPacketHeader.m_nPacketSize;

		_packet.rawPacketHeader.m_byLevel		= buf[ readBufferIndex ];
		readBufferIndex ++;
		_packet.rawPacketHeader.m_byType		= buf[ readBufferIndex ];
		readBufferIndex ++;
		_packet.cmdCode							= BitConverter.ToUInt32( buf, readBufferIndex );
		readBufferIndex += BitConverter.GetBytes( _packet.cmdCode ).Length;
		int encryptionBit 						= _packet.rawPacketHeader.m_byType & ( 0x04 );

		// When bit 0x04 of the type is set, the body is decrypted and the plaintext is copied back
		// into this buffer, starting at the read cursor's value from before the call. DecryptBytes
		// also moves the read cursor to the body start; on the unencrypted path the read cursor is
		// left where it was.
		if ( encryptionBit > 0 ) {
			byte[] decryptBytes = null;
			int beforeReadIndex = GetReadBufferIndex();
			decryptBytes = DecryptBytes( buf, _packEleSize );
			Array.Copy( decryptBytes, 0, GetBuffer(), beforeReadIndex, decryptBytes.Length );
		}

		return _packEleSize;
	} 

	/// <summary>
	/// Every scalar extract overload below follows this pattern. It refuses a read cursor below the
	/// body start, decodes with BitConverter at the cursor and advances by the value's size. Here
	/// only the lower bound is checked; reading past the array end makes BitConverter throw.
	/// </summary>
	public int ExtractFromBuffer( ref bool _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		_outEle = BitConverter.ToBoolean( GetBuffer(), beforeReadIndex ); 
		return AddReadBufferIndex( BitConverter.GetBytes( _outEle ).Length );
	}

	/// <summary>
	/// A char is read back as 2 bytes.
	/// </summary>
	public int ExtractFromBuffer( ref char _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		_outEle = BitConverter.ToChar( GetBuffer(), beforeReadIndex ); 
		return AddReadBufferIndex( BitConverter.GetBytes( _outEle ).Length );
	}

	public int ExtractFromBuffer( ref double _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		_outEle = BitConverter.ToDouble( GetBuffer(), beforeReadIndex ); 
		return AddReadBufferIndex( BitConverter.GetBytes( _outEle ).Length );
	}

	public int ExtractFromBuffer( ref short _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		_outEle = BitConverter.ToInt16( GetBuffer(), beforeReadIndex ); 
		return AddReadBufferIndex( BitConverter.GetBytes( _outEle ).Length );
	}

	public int ExtractFromBuffer( ref int _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		_outEle = BitConverter.ToInt32( GetBuffer(), beforeReadIndex ); 
		return AddReadBufferIndex( BitConverter.GetBytes( _outEle ).Length );
	}

	public int ExtractFromBuffer( ref long _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		_outEle = BitConverter.ToInt64( GetBuffer(), beforeReadIndex ); 
		return AddReadBufferIndex( BitConverter.GetBytes( _outEle ).Length );
	}

	public int ExtractFromBuffer( ref float _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		_outEle = BitConverter.ToSingle( GetBuffer(), beforeReadIndex ); 
		return AddReadBufferIndex( BitConverter.GetBytes( _outEle ).Length );
	}

	public int ExtractFromBuffer( ref UInt16 _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		_outEle = BitConverter.ToUInt16( GetBuffer(), beforeReadIndex ); 
		return AddReadBufferIndex( BitConverter.GetBytes( _outEle ).Length );
	}

	public int ExtractFromBuffer( ref UInt32 _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		_outEle = BitConverter.ToUInt32( GetBuffer(), beforeReadIndex ); 
		return AddReadBufferIndex( BitConverter.GetBytes( _outEle ).Length );
	}

	public int ExtractFromBuffer( ref UInt64 _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		_outEle = BitConverter.ToUInt64( GetBuffer(), beforeReadIndex ); 
		return AddReadBufferIndex( BitConverter.GetBytes( _outEle ).Length );
	}

	/// <summary>
	/// Reads a 4-byte length, then that many UTF-8 bytes, staged through a pooled temp buffer that
	/// goes back with PutTempBuffer after decoding. A length of zero or less yields string.Empty
	/// and consumes only the prefix. Any length where length + 2 exceeds MaxPacketBodySize throws.
	/// </summary>
	public int ExtractFromBuffer( ref string _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		int receivestringsize = BitConverter.ToInt32( GetBuffer(), beforeReadIndex ); 
		int iRet = AddReadBufferIndex( BitConverter.GetBytes( receivestringsize ).Length );
		if ( receivestringsize <= 0 ) {
			_outEle = string.Empty;
			return iRet;
		}

		byte[] tmpbuf = RawPacketManager.GetInstance().GetTempBuffer();
		if ( ( receivestringsize + 2 ) > PacketConstants.MaxPacketBodySize ) {
			throw new Exception( "if ( (receivestringsize + 2) > PacketConstants.MaxPacketBodySize ) " );
		}

		Array.Clear( tmpbuf, 0, receivestringsize );
		Array.Copy( this.GetBuffer(), iRet, tmpbuf, 0, receivestringsize );
		iRet = AddReadBufferIndex( receivestringsize );
		_outEle = System.Text.Encoding.UTF8.GetString( tmpbuf, 0, receivestringsize );
		RawPacketManager.GetInstance().PutTempBuffer( tmpbuf );
		return iRet;
	}

	/// <summary>
	/// Reads a 4-byte length and that many bytes; a length of zero or less sets _outEle to null. A
	/// caller array longer than length + 1 is filled in place and keeps its own length, with only
	/// the first length bytes overwritten. Otherwise a pooled temp buffer is used and _outEle
	/// becomes a new array of exactly length bytes. Example: a 16-byte array is reused for length 5
	/// but replaced by a 15-byte array for length 15.
	/// </summary>
	public int ExtractFromBuffer( ref byte[] _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		int receivebytessize = BitConverter.ToInt32( GetBuffer(), beforeReadIndex ); 
		int iRet = AddReadBufferIndex( BitConverter.GetBytes( receivebytessize ).Length );
		if ( receivebytessize <= 0 ) {
			_outEle = null;
			return iRet;
		}

		byte[] tmpbuf = null;
		if ( _outEle != null ) {
			if ( _outEle.Length > ( receivebytessize + 1 ) ) {
				tmpbuf = _outEle;
			} else {
				tmpbuf = RawPacketManager.GetInstance().GetTempBuffer();
			}
		} else {
			tmpbuf = RawPacketManager.GetInstance().GetTempBuffer();
		}

		if ( ( receivebytessize + 1 ) > PacketConstants.MaxPacketBodySize ) {
			throw new Exception( "if ( (receivebytessize + 2) > PacketConstants.MaxPacketBodySize ) " );
		}

		Array.Clear( tmpbuf, 0, receivebytessize );
		Array.Copy( this.GetBuffer(), iRet, tmpbuf, 0, receivebytessize ); 
		iRet = AddReadBufferIndex( receivebytessize );
		if ( tmpbuf != _outEle ) {
			_outEle = new byte[ receivebytessize ];
			Array.Copy( tmpbuf, 0, _outEle, 0, receivebytessize );
			RawPacketManager.GetInstance().PutTempBuffer( tmpbuf );
		}
		return iRet;
	}

	/// <summary>
	/// Appends count testStruct2 entries, creating the list if it is null; a count of zero or less
	/// consumes just the prefix.
	/// </summary>
	public int ExtractFromBuffer( ref List<testStruct2> _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		int _listNum = BitConverter.ToInt32( GetBuffer(), beforeReadIndex ); 
		int iRet = AddReadBufferIndex( BitConverter.GetBytes( _listNum ).Length );

		if( _listNum <= 0 )
			return iRet;

		CheckListNum( _listNum );

		if(_outEle == null)
			_outEle = new List<testStruct2>();

		for( int i = 0; i < _listNum; i++ ) {
			testStruct2 _ele = new testStruct2(); ; 
			iRet = ExtractFromBuffer( ref _ele );
			_outEle.Add( _ele);
		} 
		return iRet;
	} 


	/// <summary>
	/// Same as the testStruct2 list, with each element read as a 4-byte int.
	/// </summary>
	public int ExtractFromBuffer( ref List<int> _outEle ) {
		int beforeReadIndex = GetReadBufferIndex();
		if ( beforeReadIndex < RawPacketManager.GetPacketBodyIndex() ) {
			throw new Exception( "bufferReadIndex Error" );
		}
		int _listNum = BitConverter.ToInt32( GetBuffer(), beforeReadIndex ); 
		int iRet = AddReadBufferIndex( BitConverter.GetBytes( _listNum ).Length );

		if( _listNum <= 0 )
			return iRet;

		CheckListNum( _listNum );

		if(_outEle == null)
			_outEle = new List<int>();

		for( int i = 0; i < _listNum; i++ ) {
			int _ele = 0; ; 
			iRet = ExtractFromBuffer( ref _ele );
			_outEle.Add( _ele);
		} 
		return iRet;
	} 

	/// <summary>
	/// Rejects a declared element count larger than the bytes left between the read cursor and
	/// MaxPacketBodySize. Example: with 40 bytes left, a count of 41 throws while 40 passes.
	/// </summary>
	private void CheckListNum( int _listNum ) {
		if ( _listNum > PacketConstants.MaxPacketBodySize - GetReadBufferIndex() ) {
			throw new Exception( "listNum Error" );
		}
	}

	/// <summary>
	/// Lets an instance be used wherever a byte[] is expected, yielding the same underlying array
	/// as GetBuffer.
	/// </summary>
	public static implicit operator byte[](FGSocketBuffer bf)
	{
		return ( byte[] )bf.m_buffer;
	}
}



}
