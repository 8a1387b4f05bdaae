/*
 * One save file under Application.persistentDataPath made of named sections. Load reads every
 * section of the file into memory; Seek then picks a section to read, or starts writing it anew,
 * and the values are read back in the order they were written. Flush ends the section being
 * written, and Save writes the sections to the file. A read past the end of a section, or from a
 * section that is not there, gives the default passed in (0 or an empty string without one), as on a
 * first run with no save file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BinaryStorage
{
	readonly string path;
	readonly Dictionary<string, byte[]> sections = new Dictionary<string, byte[]>();
	string writing;
	MemoryStream written;
	BinaryWriter writer;
	BinaryReader reader;

	public BinaryStorage(string fileName)
	{
		path = Path.Combine(Application.persistentDataPath, fileName);
	}

	/// <summary>
	/// False when the file is missing or cannot be read.
	/// </summary>
	public bool Load()
	{
		sections.Clear();
		if (!File.Exists(path))
			return false;
		try
		{
			using (BinaryReader file = new BinaryReader(File.OpenRead(path)))
			{
				int count = file.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string name = file.ReadString();
					sections[name] = file.ReadBytes(file.ReadInt32());
				}
			}
			return true;
		}
		catch (System.Exception)
		{
			sections.Clear();
			return false;
		}
	}

	public void Save()
	{
		Flush();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (BinaryWriter file = new BinaryWriter(File.Create(path)))
		{
			file.Write(sections.Count);
			foreach (KeyValuePair<string, byte[]> section in sections)
			{
				file.Write(section.Key);
				file.Write(section.Value.Length);
				file.Write(section.Value);
			}
		}
	}

	public void Close()
	{
		reader = null;
		writer = null;
		writing = null;
		sections.Clear();
	}

	public void Seek(string section, bool forWriting)
	{
		Flush();
		reader = null;
		if (forWriting)
		{
			writing = section;
			written = new MemoryStream();
			writer = new BinaryWriter(written);
		}
		else
		{
			byte[] data;
			reader = new BinaryReader(new MemoryStream(sections.TryGetValue(section, out data) ? data : new byte[0]));
		}
	}

	public void Flush()
	{
		if (writing == null)
			return;
		writer.Flush();
		sections[writing] = written.ToArray();
		writing = null;
		writer = null;
	}

	public void Write(int value) { writer.Write(value); }
	public void Write(float value) { writer.Write(value); }
	public void Write(bool value) { writer.Write(value); }
	public void Write(string value) { writer.Write(value ?? string.Empty); }

	public int ReadInt() { return ReadInt(0); }
	public string ReadString() { return ReadString(string.Empty); }

	public int ReadInt(int defaultValue) { return Left(4) ? reader.ReadInt32() : defaultValue; }
	public float ReadFloat(float defaultValue) { return Left(4) ? reader.ReadSingle() : defaultValue; }
	public bool ReadBool(bool defaultValue) { return Left(1) ? reader.ReadBoolean() : defaultValue; }

	public string ReadString(string defaultValue)
	{
		try { return Left(1) ? reader.ReadString() : defaultValue; }
		catch (EndOfStreamException) { return defaultValue; }
	}

	bool Left(int bytes)
	{
		return reader.BaseStream.Length - reader.BaseStream.Position >= bytes;
	}
}
