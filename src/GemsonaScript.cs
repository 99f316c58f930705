/*
 * Animates one dancer that follows moves chosen by a shared FusionGameManager. The setters must
 * run first: setGemsona also finds the parent MovieClip that reports when a sequence ends, and
 * setDanceSequences keeps only names containing "move". startDancing plays the manager's current
 * move. Each time a sequence completes, Update plays the manager's next move, and only dancer
 * number 2 then picks a new random next move, from 0 to its count minus one.
 */
using UnityEngine;
using GAF.Core;
using System.Collections.Generic;

public class GemsonaScript : MonoBehaviour {
	private GAFBakedMovieClip gemsona;
	private List<string> danceSequences = new List<string>();
	private string seqName = "move";
	private MovieClip gemsonaMC;
	private bool startCheck;
	private FusionGameManager fusionGameManager;
	private int nroGemsona;

	public List<string> DanceSequences {
		get {return danceSequences;}
	}

	public void setDanceSequences(List<string> sequences){
		foreach (string s in sequences) {
			// Matches are appended without clearing the list. At least one name must match,
			// because startDancing and Update take the index modulo the count.
			if(s.Contains(seqName)){
				danceSequences.Add(s);
			}
		}
	}

	public void setNroGemsona(int nroGemsona){
		this.nroGemsona = nroGemsona;
	}

	public void setFusionGameManager(FusionGameManager fusionGameManager){
		this.fusionGameManager = fusionGameManager;
	}

	public void setGemsona(GAFBakedMovieClip gemsona){
		this.gemsona = gemsona;
		gemsonaMC = gemsona.GetComponentInParent<MovieClip> ();
	}

	/// <summary>
	/// Index comes from the shared manager, drawn from one dancer's list; it wraps into this one's.
	/// </summary>
	public void startDancing(){
		gemsona.setSequence (danceSequences [fusionGameManager.NroMove % danceSequences.Count], true);
		gemsona.gotoAndPlay (1);
		startCheck = true;
	}

	public void stopDancing(){
		gemsona.setSequence ("fusion", true);
		gemsona.gotoAndPlay (1);
		startCheck = false;
		print ("Stop dance");
	}

	void Update(){
		if (startCheck) {
			if(gemsonaMC.isCurrentSequenceComplete){
				gemsona.setSequence (danceSequences [fusionGameManager.NextMove % danceSequences.Count], true);
				gemsona.gotoAndPlay (1);

				if(nroGemsona == 2)
					fusionGameManager.setNextMove(Random.Range(0, danceSequences.Count));
			}
		}
	}
}
