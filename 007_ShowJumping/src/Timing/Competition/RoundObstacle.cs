/*
 * A serializable obstacle of a round with an id, a number and a default value; Name and ToString
 * build text from ObstacleNr, so 5 gives "#5".
 */
using evdaro.Competition;
using ShowJumping.Exchange.Localization;
using System;
using System.ComponentModel;

namespace ShowJumping.Timing.Competition
{
    [global::System.Serializable]
    public class RoundObstacle
    {
        public int Id { get; set; }

        public int ObstacleNr { get; set; }

        public decimal DefaultValue { get; set; }


        public override string ToString()
        {
            return "Obstacle #" + ObstacleNr + " -> Default " + DefaultValue;
        }

        public String Name { get { return "#" + ObstacleNr; } }
    }
}
