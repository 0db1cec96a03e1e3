// Stand-in for Advanced People System (AdvancedPeopleSystem): the character model's state and its saved setups.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace AdvancedPeopleSystem
{
    public class CharacterCustomization : MonoBehaviour
    {
        // The base character ("Male" or "Female") and the chosen index of each element (hair, shirt, ...).
        [SerializeField] string _settingsName = "";
        [SerializeField] Dictionary<string, int> _elements = new Dictionary<string, int>();

        public string SettingsName => _settingsName;
        public IReadOnlyDictionary<string, int> Elements => _elements;

        public void SwitchCharacterSettings(string settingsName)
        {
            _settingsName = settingsName ?? "";
            _elements = new Dictionary<string, int>();
        }

        public CharacterCustomizationSetup GetSetup() =>
            new CharacterCustomizationSetup
            {
                settingsName = _settingsName,
                elements = new Dictionary<string, int>(_elements)
            };

        internal void Apply(CharacterCustomizationSetup setup)
        {
            if (setup.elements != null)
                foreach (var pair in setup.elements)
                    _elements[pair.Key] = pair.Value;
        }
    }

    public class CharacterCustomizationSetup
    {
        public enum CharacterFileSaveFormat { Json, Xml }

        [JsonPropertyName("settingsName")] public string settingsName { get; set; } = "";
        [JsonPropertyName("elements")] public Dictionary<string, int> elements { get; set; } = new Dictionary<string, int>();

        public string Serialize(CharacterFileSaveFormat format = CharacterFileSaveFormat.Json)
        {
            if (format != CharacterFileSaveFormat.Json)
                throw new NotSupportedException("This stand-in saves setups as JSON only.");
            return JsonSerializer.Serialize(this);
        }

        public static CharacterCustomizationSetup Deserialize(string data, CharacterFileSaveFormat format)
        {
            if (format != CharacterFileSaveFormat.Json)
                throw new NotSupportedException("This stand-in reads setups as JSON only.");
            var setup = JsonSerializer.Deserialize<CharacterCustomizationSetup>(data);
            setup.elements = setup.elements ?? new Dictionary<string, int>();
            return setup;
        }

        public void ApplyToCharacter(CharacterCustomization character) => character.Apply(this);

        public override string ToString() => Serialize();
    }
}
