using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An army on the map: its units by unit type, and its orders, the first being carried out.
/// </summary>
public class Army {
	public int _unitId;
	public int _ownerId;
	public int _locationId;
	public int _size;
	public Vector2 _position; // where it stands, or where its move started
	public Dictionary<int, Unit> _units;
	public ArrayList _commands; // Command items
	public int _forcedMarch;
	public int _attackUnitId;
	public int _fightStatus; // Unit_fightstatus_t
	public long _targetArrivalTime; // ms since 1970, 0 when standing
	public bool _isGarrison;
	public bool _shouldEmitBubble;
	public Vector2 _drawPosition;

	public Army() {
		_units = new Dictionary<int, Unit>();
		_commands = new ArrayList();
	}

	public bool isMoving() {
		return _commands.Count > 0;
	}

	public bool isFighting() {
		return _fightStatus != Unit_fightstatus_t.UNIT_FIGHTSTATUS_NONE;
	}

	/// <summary>
	/// Where the army is at now (s since 1970) on the client's clock, which runs lag seconds ahead of
	/// the server's: on its move, from its position at the move's start to the target at its arrival
	/// time, in a straight line.
	/// </summary>
	public Vector2 CalcPositionAt(long now, double lag) {
		MoveCommand move = isMoving() ? _commands[0] as MoveCommand : null;
		if (move == null) {
			return _position;
		}
		double startTime = move._startTime / 1000.0;
		double duration = _targetArrivalTime / 1000.0 - startTime;
		double elapsed = now - lag - startTime;
		if (elapsed <= 0) {
			return _position;
		}
		if (elapsed >= duration) {
			return new Vector2(move._targetPos.X, move._targetPos.Y);
		}
		float part = (float)(elapsed / duration);
		return new Vector2(_position.x + (move._targetPos.X - _position.x) * part,
		                   _position.y + (move._targetPos.Y - _position.y) * part);
	}
}
