using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Starter;
using Starter.Match;
using Starter.Match.Maze;
using Starter.Match.Players;
using Starter.Menu;
using SyveVel.Util;
using SyveVel.Util.Sort.Graph;
using SyveVel.Util.Sort.Graph.SearchStrategies;
using Xunit;

namespace Tests.Starter
{
    /// <summary>
    /// The rules a match rests on: the generated maze joins every cell, and the computer players find
    /// the way out.
    /// </summary>
    public class MazeRulesTests
    {
        private class WinnerListener : MatchEndListener
        {
            public Player winner;

            public void atMatchEnd(Player winner)
            {
                this.winner = winner;
            }
        }

        [Fact]
        public void EveryCellOfAGeneratedMazeIsReachedAndTheSearchLeadsFromCornerToCorner()
        {
            Game1 game = StarterGame.start();
            Assert.NotNull(StarterGame.tickUntil<global::Starter.Presentation.PresentationState>(game, 30));
            foreach (int[] size in new int[][] { new int[] { 3, 3, 3 }, new int[] { 3, 4, 5 }, new int[] { 6, 3, 3 }, new int[] { 5, 5, 5 } })
            {
                LogicMaze maze = new LogicMaze(size[0], size[1], size[2], BackgroundManager.instane.getBackground(), false, game.GraphicsDevice);
                int cells = size[0] * size[1] * size[2];

                // Walks the passages from the first corner; a spanning tree has one passage less
                // than it has cells, each seen from both ends.
                bool[] reached = new bool[cells];
                Queue<int> open = new Queue<int>();
                open.Enqueue(maze.nodeMaze[0][0][0].getId());
                reached[maze.nodeMaze[0][0][0].getId()] = true;
                int reachedCount = 1, edgeEnds = 0;
                while (open.Count > 0)
                {
                    BCGraphNode<MazeNode, float> node = maze.mazeGraph.getNode(open.Dequeue());
                    BCPooledListIterator<BCGraphEdge<float>> iter = node.popEdgeIterator();
                    for (; !iter.hasEnded(); iter.next())
                    {
                        edgeEnds++;
                        int next = iter.getValue().getDestination();
                        Assert.Equal(10f, Vector3.Distance(node.getData().position, maze.mazeGraph.getNode(next).getData().position), 3);
                        if (!reached[next])
                        {
                            reached[next] = true;
                            reachedCount++;
                            open.Enqueue(next);
                        }
                    }
                    node.pushEdgeIterator(iter);
                }
                Assert.Equal(cells, reachedCount);
                Assert.Equal(2 * (cells - 1), edgeEnds);

                // The route the players search runs edge by edge from a corner to the opposite one.
                int start = maze.nodeMaze[size[0] - 1][0][0].getId();
                int end = maze.nodeMaze[0][size[1] - 1][size[2] - 1].getId();
                BCPooledLinkedList<BCGraphEdge<float>> route = new BCPooledLinkedList<BCGraphEdge<float>>();
                bool success;
                float cost;
                maze.performImmediateSearch(start, end, route, out success, out cost);
                Assert.True(success);
                int at = start;
                for (LinkedListNode<BCGraphEdge<float>> it = route.First(); it != null; it = it.Next)
                {
                    Assert.Equal(at, it.Value.getSource());
                    at = it.Value.getDestination();
                }
                Assert.Equal(end, at);
                Assert.Equal(route.Count(), cost);
            }

            // With an estimate, the frontier is ordered by the cost so far plus the estimate: a zero
            // estimate finds the cheap way round, not the costly edge that was listed first.
            BCGraph<MazeNode, float> graph = new BCGraph<MazeNode, float>(3);
            int from = graph.addNode(null), by = graph.addNode(null), to = graph.addNode(null);
            graph.getNode(from).updateEdge(to, 10, 0);
            graph.getNode(from).updateEdge(by, 1, 0);
            graph.getNode(by).updateEdge(to, 1, 0);
            BCDijkstraStrategy<float> search = new BCDijkstraStrategy<float>(3);
            search.search(graph, from, to, new ZeroEstimate());
            float total, totalWithEstimate;
            Assert.True(search.getRoute(new BCPooledLinkedList<BCGraphEdge<float>>(), from, to, out total, out totalWithEstimate));
            Assert.Equal(2f, total);
        }

        private class ZeroEstimate : BCDijkstraHeuristic<float>
        {
            public float getHeuristic(BCGraphEdge<float> toAdd, BCGraphEdge<float> parent, float costToParent, float costToParentWithHeuristic)
            {
                return 0;
            }
        }

        private class Walker : MovingObject
        {
            public Vector3 at { get { return position; } }
            public void standOn(LogicMaze maze, int from, int node) { reset(maze, from, node, maze.mazeGraph.getNode(node).getData().position, null); }
            public bool move(Vector3 movement) { return moveInGraph(movement); }
        }

        [Fact]
        public void SomethingStandingOnACornerTurnsIntoThePassageItsMoveFollows()
        {
            Game1 game = StarterGame.start();
            Assert.NotNull(StarterGame.tickUntil<global::Starter.Presentation.PresentationState>(game, 30));
            LogicMaze maze = new LogicMaze(3, 3, 3, BackgroundManager.instane.getBackground(), false, game.GraphicsDevice);
            // A corner of the passages: a node whose edge from one neighbour turns at a right angle
            // to another; a blob resting there and then solving needs that turn.
            for (int node = 0; node < 27; node++)
            {
                List<Vector3> neighbours = new List<Vector3>();
                List<int> ids = new List<int>();
                BCGraphNode<MazeNode, float> graphNode = maze.mazeGraph.getNode(node);
                BCPooledListIterator<BCGraphEdge<float>> iter = graphNode.popEdgeIterator();
                for (; !iter.hasEnded(); iter.next())
                {
                    ids.Add(iter.getValue().getDestination());
                    neighbours.Add(maze.mazeGraph.getNode(iter.getValue().getDestination()).getData().position);
                }
                graphNode.pushEdgeIterator(iter);
                Vector3 corner = graphNode.getData().position;
                for (int a = 0; a < ids.Count; a++)
                {
                    for (int b = 0; b < ids.Count; b++)
                    {
                        if (Vector3.Dot(corner - neighbours[a], neighbours[b] - corner) == 0)
                        {
                            Walker walker = new Walker();
                            walker.standOn(maze, ids[a], node);
                            Vector3 turn = (neighbours[b] - corner) * 0.2f;
                            Assert.True(walker.move(turn));
                            Assert.Equal(0f, Vector3.Distance(corner + turn, walker.at), 3);
                            return;
                        }
                    }
                }
            }
            Assert.Fail("a 3x3x3 maze with no corner");
        }

        [Fact]
        public void ComputerPlayersFindTheWayOutAtEveryDifficulty()
        {
            Game1 game = MatchTests.toMenu();
            LogicMatch match = (LogicMatch)game.stateMachine.getState(Game1.GAME);
            for (int difficulty = 0; difficulty <= 4; difficulty++)
            {
                game.setDifficulty(difficulty);
                WinnerListener listener = new WinnerListener();
                // A match of computer players alone, on the first challenge's maze.
                match.recreateMaze(3, 3, 3, new PlayerData[] {
                    new PlayerData(new int[] { 0, 0, 0 }, new int[] { 2, 2, 2 }, Color.Blue, "BlueWins"),
                    new PlayerData(new int[] { 2, 0, 0 }, new int[] { 0, 2, 2 }, Color.Green, "GreenWins") },
                    false, listener, false);
                game.stateMachine.setState(Game1.GAME);
                // The blobs roam on while the win message fades in, so each one's way out is seen as it happens.
                List<Player> gotOut = new List<Player>();
                Assert.True(MatchTests.tickWhile(game, () => MatchTests.noteWhoIsOut(match, gotOut) && listener.winner == null, 60 * 180));
                Assert.Contains(listener.winner, gotOut);
                // Back to the menu before the next match is built, as the game leaves GAME to load one.
                game.stateMachine.setState(Game1.MENU);
                Assert.NotNull(StarterGame.tickUntil<MenuState>(game, 5));
            }
            game.setDifficulty(2);
            MenuSteps.deleteSaves();
        }
    }
}
