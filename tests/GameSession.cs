/*
 * Get and Put reach fields by their position in _SCHEMA: 0 is game and any other position is
 * minutes. The schema's field order and these two methods therefore have to change together.
 */
using Avro;
using Avro.Specific;

namespace Ixtelin.Tests
{
	/// <summary>
	/// A caller's own specific record, as the tests write and read it.
	/// </summary>
	public class GameSession : ISpecificRecord
	{
		public static readonly Schema _SCHEMA = Schema.Parse(
			"{\"type\":\"record\",\"name\":\"GameSession\",\"namespace\":\"Ixtelin.Tests\",\"fields\":["
			+ "{\"name\":\"game\",\"type\":\"string\"},{\"name\":\"minutes\",\"type\":\"int\"}]}");

		public string game;
		public int minutes;

		public Schema Schema
		{
			get { return _SCHEMA; }
		}

		public object Get(int fieldPos)
		{
			// The cast on game gives both branches the type object, so minutes is boxed.
			return fieldPos == 0 ? (object)game : minutes;
		}

		public void Put(int fieldPos, object fieldValue)
		{
			if (fieldPos == 0)
				game = (string)fieldValue;
			else
				minutes = (int)fieldValue;
		}
	}
}
