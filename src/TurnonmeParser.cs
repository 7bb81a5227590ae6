/*
 * Builds a GameState by streaming JSON tokens. Parse scans for a token whose value is "gamestate",
 * moves to the first property name after it and hands the reader to Build. Build reads the
 * missiles, others and you sections until the input ends. Every entity field goes through
 * ExtM.Build and Consume. Parse returns null for null input or when no gamestate token appears.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace telvolia
{
    public class TurnonmeParser
    {
        public static GameState Parse(string json)
        {
            if (json == null)
                return null;
            using (var jr = new JsonTextReader(new System.IO.StringReader(json)))
            {
                do
                {
                    jr.Read();
                    // Any token whose value is "gamestate" matches, whether it is a property name
                    // or a string value.
                    if (jr.Value != null && jr.Value.Equals("gamestate"))
                    {
                        GameState g = new GameState();
                        // Skips the object start so Build begins on a property name, or stops at
                        // the end of input.
                        do
                        {
                            jr.Read();
                        } while (!jr.TokenType.Equals(JsonToken.PropertyName) && !jr.TokenType.Equals(JsonToken.None));
                        // Build reads until Read returns false, so this loop normally finishes
                        // after one pass.
                        do
                        {
                            Build(g, jr);
                            jr.Read();
                        } while (!jr.TokenType.Equals(JsonToken.None));
                        return g;

                    }

                } while (!jr.TokenType.Equals(JsonToken.None));
                return null;
            }
        }

        static void Build(GameState state, JsonTextReader r)
        {
            do
            {
                // In a do-while, continue jumps to r.Read(), so tokens without a value are simply
                // passed over.
                if (r.Value == null)
                    continue;
                if (r.Value.Equals("missiles"))
                {
                    r.Read();
                    // A repeated missiles key replaces the list, while others and you append to
                    // All.
                    state.Missiles = new List<Missile>();
                    do
                    {
                        if (r.TokenType == JsonToken.StartObject)
                        {
                            var m = new Missile();
                            state.Missiles.Add(m);
                            r.Read();
                            do
                            {
                                if (r.TokenType == JsonToken.PropertyName)
                                {
                                    // After a consumed property the reader sits on its value,
                                    // which is never EndObject, and the next pass reads past it.
                                    // An unknown key such as owner is then checked here.
                                    if (m.Build(r))
                                        continue;
                                    if (r.Value.Equals("owner"))
                                        m.Owner = r.Consume<int>();

                                }
                                r.Read();
                            } while (r.TokenType != JsonToken.EndObject);

                        }
                        r.Read();
                    } while (r.TokenType != JsonToken.EndArray);
                }
                else if (r.Value.Equals("others"))
                {
                    r.Read();
                    // Others and you share All, so either may come first in the JSON.
                    state.All = state.All ?? new List<Player>();
                    do
                    {
                        if (r.TokenType == JsonToken.StartObject)
                        {
                            var m = new Player();
                            state.All.Add(m);
                            r.Read();
                            do
                            {
                                if (r.TokenType == JsonToken.PropertyName)
                                {
                                    m.Build(r);

                                }
                                r.Read();
                            } while (r.TokenType != JsonToken.EndObject);

                        }
                        r.Read();
                    } while (r.TokenType != JsonToken.EndArray);
                }
                else if (r.Value.Equals("you"))
                {
                    // Moves onto the object start. The loop below reads through it to the
                    // properties.
                    r.Read();
                    var m = new Player();

                    do
                    {
                        if (r.TokenType == JsonToken.PropertyName)
                        {
                            m.Build(r);

                        }
                        r.Read();
                    } while (r.TokenType != JsonToken.EndObject);
                    state.All = state.All ?? new List<Player>();
                    state.All.Add(m);
                    // Setting YouID clears the cached Others and You so that they are rebuilt from
                    // All.
                    state.YouID = m.ID;
                }



            } while (r.Read());
        }
    }
}
