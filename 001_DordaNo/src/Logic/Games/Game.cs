/*
 * Serializable game record: an id, and a kind only subclasses set.
 */
using System;

namespace DordaNo.Logic.Games
{
    [Serializable]
    public class Game
    {
        public IntegrationType IntegrationType { get; protected set; }

        public int Id { get; set; }
    }
}
