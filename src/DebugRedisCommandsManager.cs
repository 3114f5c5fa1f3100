/*
 * Static helpers that hand Redis set commands (SADD, SREM, SMEMBERS) and their argument to
 * callRedisCommand, whose body is empty, so no command is sent and no callback runs.
 */
using System;
using UnityEngine;

public class DebugRedisCommandsManager
{
	private const int DEBUG_COMMANDS_REDIS_ID = 1;
	private const string DEBUG_COMMANDS_LIST_ID = "ZOMBIE_DEBUG_COMMANDS";
	
	public static void AddRedisConsoleCommand(string param)
	{
		callRedisCommand("SADD", (r) => { }, param);
	}
	
	public static void RemoveRedisConsoleCommand(string param)
	{
		callRedisCommand("SREM", null, param);
	}
	
	/// <summary>
	/// successAction may be null; the wrapper calls it only when one is given.
	/// </summary>
	public static void GetAllRedisConsoleCommands(Action<string[]> successAction = null)
	{
		callRedisCommand("SMEMBERS", (r) =>
		{
			if (successAction != null)
			{
				successAction(r);
			}
		});
	}
	
	private static void callRedisCommand(string command, Action<string[]> successAction = null, params string[] arguments)
	{
	}
}
