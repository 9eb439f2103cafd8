/*
 * Plain data structs: a serializable title and hiragana pair, three difference payloads tagged
 * with the marker interface, and serializable enemy stats.
 */
using System;
using System.Collections.Generic;
using Enums;
using Interfaces;

namespace Structs
{
    /// <summary>
    /// Serializable lets serializers that honor this attribute persist the public fields.
    /// </summary>
    [Serializable]
    public struct TypingText
    {
        public string title;
        public string hiragana;
    }

    public struct TypingTextDifferenceTitle : ITypingTextDifference
    {
        public string title;
    }

    public struct TypingTextDifferenceCharacters : ITypingTextDifference
    {
        /// <summary>
        /// A reference, so copies of this struct share one list.
        /// </summary>
        public IReadOnlyList<char> characters;
    }

    public struct TypingTextDifferenceCharactersIndex : ITypingTextDifference
    {
        public int charactersIndex;
    }

    [Serializable]
    public struct EnemyStatus
    {
        public DifficultyLevel id;
        public DifficultyLevel nextid;
        public int maxhp, hp;
        public int att;
        public float timelimit;
        public int misslimit;
        public int exp;
        public int stagefloor;
        public bool isBoss;
    };
}
