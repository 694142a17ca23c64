/*
 * Reads commands from standard input until it ends and prints what each one changed in the scene.
 */
using System;

public static class Program
{
	public static void Main() {
		ScavengeScene scene = new ScavengeScene();
		Console.WriteLine("Scavenge scene loaded. Commands: " + ScavengeScene.Commands);
		string line;
		while ((line = Console.ReadLine()) != null) {
			Console.WriteLine(scene.Run(line));
		}
	}
}
