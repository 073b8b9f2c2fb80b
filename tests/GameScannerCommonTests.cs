/*
 * Checks Common's payload serializer. It covers the element names and enum text on the wire, a
 * GameSignature icon surviving a round trip, and a sequence that changes while it is being
 * written. It also covers a nested round trip and what unreadable bytes turn into.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Ixtelin.GameScannerCommon;
using Xunit;

namespace Ixtelin.Tests
{
	public class GameScannerCommonTests
	{
		[Fact]
		public void SerializeObject2Bytes_WritesWireNamesAndEnumsByName()
		{
			var signature = new GameSignature { DisplayName = "Quake", PlatForm = GameSignature.GamePlatform.LINUX };
			var extendedInfo = new GameExtendedInfo { PreferGameModeEnable = true, Genre = GameExtendedInfo.GameGenre_T.STRATEGY };

			string signatureXml = Encoding.UTF8.GetString(Common.SerializeObject2Bytes(typeof(GameSignature), signature));
			string extendedInfoXml = Encoding.UTF8.GetString(Common.SerializeObject2Bytes(typeof(GameExtendedInfo), extendedInfo));

			Assert.Contains("<PlatForm>LINUX</PlatForm>", signatureXml);
			Assert.Contains("<DisplayName>Quake</DisplayName>", signatureXml);
			// The member is PreferGameModeEnable, but the wire element is PreferGameModeEnabled,
			// so the element names do not simply mirror the member names.
			Assert.Contains("<PreferGameModeEnabled>true</PreferGameModeEnabled>", extendedInfoXml);
			Assert.Contains("<Genre>STRATEGY</Genre>", extendedInfoXml);
		}

		[Fact]
		public void GameSignatureWithIcon_GoesOverAndComesBack()
		{
			var signature = new GameSignature { DisplayName = "Quake", GameIcon = SystemIcons.Application };

			byte[] data = Common.SerializeObject2Bytes(typeof(GameSignature), signature);
			var read = (GameSignature)Common.DeserializeBytes2Object(typeof(GameSignature), data);

			Assert.Equal("Quake", read.DisplayName);
			Assert.NotNull(read.GameIcon);
			Assert.Equal(SystemIcons.Application.Size, read.GameIcon.Size);
		}

		[Fact]
		public void SerializeObject2Bytes_ListChangedWhileWrittenThrows()
		{
			var games = new List<GameInfo> { new GameInfo { INFO_DisplayName = "Quake" } };
			// Select is lazy, so enumerating each item during serialization adds to games. List's
			// enumerator then throws InvalidOperationException, and the test expects that to come
			// out of SerializeObject2Bytes.
			IEnumerable<GameInfo> found = games.Select(g =>
			{
				games.Add(new GameInfo { INFO_DisplayName = "Doom" });
				return g;
			});

			Assert.Throws<InvalidOperationException>(() => Common.SerializeObject2Bytes(typeof(IEnumerable<GameInfo>), found));
		}

		[Fact]
		public void DeserializeBytes2Object_ReadsPayloadBack()
		{
			var sent = new GameSignatureWithPid
			{
				signature = new GameSignature { GameID = "42", Source = GameSignature.GameSource.STEAM },
				pid = 4242
			};

			object read = Common.DeserializeBytes2Object(typeof(GameSignatureWithPid), Common.SerializeObject2Bytes(typeof(GameSignatureWithPid), sent));

			var withPid = Assert.IsType<GameSignatureWithPid>(read);
			// pid is unsigned, hence the u suffix on the expected value.
			Assert.Equal(4242u, withPid.pid);
			Assert.Equal("42", withPid.signature.GameID);
			Assert.Equal(GameSignature.GameSource.STEAM, withPid.signature.Source);
		}

		[Fact]
		public void DeserializeBytes2Object_BadBytesGivePlainObject()
		{
			// Bytes that do not parse are expected to give a plain object, not null and not an
			// exception.
			object read = Common.DeserializeBytes2Object(typeof(GameInfo), Encoding.UTF8.GetBytes("not a payload"));

			Assert.Equal(typeof(object), read.GetType());
		}
	}
}
