/*
 * Plain data classes for session lap results: SessionData holds a list of Car, and each Car holds
 * a list of Laps. Every property has a public getter and setter, which suits JSON deserialization.
 */
using System.Collections.Generic;

public class Laps
{
    public int Lap { get; set; }
    public string Time { get; set; }
    public string Driver { get; set; }
    public string Session { get; set; }
    public int SessionNo { get; set; }
    public string Position { get; set;}
    public string ClassPosition { get; set;}
    public string Type { get; set;}
}

public class Car
{
    public string CarNumber {get; set; }
    public string TeamName {get; set; }
    public List<Laps> Laps { get; set; }
}

public class SessionData
{
	public List<Car> Car { get; set; }
}
