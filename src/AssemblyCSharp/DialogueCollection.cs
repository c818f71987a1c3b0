/*
 * Maps the dialogue XML onto plain classes through XmlSerializer. A DialogueCollection root holds
 * a Dialogues list of DialogueSpeech entries, each with text, a sprite name and up to three
 * DialogueOption branches. Either Load overload parses the whole document at once. The collection
 * can then be read by list position or searched by a speech's index attribute.
 */
using UnityEngine;

using System.Xml;
using System.Xml.Serialization;
using System.IO;


	public class DialogueOption
	{
		[XmlAttribute("gotoIndex")]
		public int gotoIndex;

        [XmlAttribute("runEvent")]
        public int runEvent;

		public string Text;
	}


	public class DialogueSpeech
	{
		[XmlAttribute("index")]
		public int index = -1;

		[XmlAttribute("endEvent")]
		public int endEvent;

		public string Sprite;
		public int NumOptions;
		public string Text;

		public DialogueOption DialogueOption1;
		public DialogueOption DialogueOption2;
		public DialogueOption DialogueOption3;
	}

	[XmlRoot("DialogueCollection")]
	public class DialogueCollection
	{
		[XmlArray("Dialogues"), XmlArrayItem("DialogueSpeech")]
		public System.Collections.Generic.List<DialogueSpeech> Dialogues;

        public static DialogueCollection Load(string path)
        {
            var serializer = new XmlSerializer(typeof(DialogueCollection));
            // DTDs are ignored and no resolver is set, so external entities in the document are
            // not fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var stream = new FileStream(path, FileMode.Open))
            using (var reader = XmlReader.Create(stream, settings))
            {
                return serializer.Deserialize(reader) as DialogueCollection;
            }
        }

        public static DialogueCollection Load(TextAsset ta)
        {
            var serializer = new XmlSerializer(typeof(DialogueCollection));
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var stringReader = new StringReader(ta.text))
            using (var reader = XmlReader.Create(stringReader, settings))
            {
                return serializer.Deserialize(reader) as DialogueCollection;
            }
        }

		public DialogueSpeech getAt(int index)
		{
			return Dialogues[index];
		}

		public int Count
		{
			get
			{
				return Dialogues.Count;
			}
		}

		public DialogueSpeech this[int i]
		{
			get 
			{ 
				return Dialogues[i];
			}
		}

		/// <summary>
		/// Unlike getAt and the indexer, this matches the index attribute, and it returns null when
		/// no speech matches.
		/// </summary>
		public DialogueSpeech getIndex(int i)
		{
			foreach (DialogueSpeech x in Dialogues)
			{
				if (x.index == i)
				{
					return x;
				}
			}
			return null;
		}
	}
