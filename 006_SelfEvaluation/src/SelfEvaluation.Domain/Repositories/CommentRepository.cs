/*
 * Criteria queries for comments by author or by response and direction, and for one comment's
 * revision history, all run through the base class Session.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
	public class CommentRepository : NHiberanteRepository<Comment>
	{
		public List<Comment> CommentsFromUser(int userId)
		{
			List<Comment> comments = Session.CreateCriteria<Comment>().Add(
				Restrictions.Eq("User.Id", userId)).SetResultTransformer(NHibernate.Transform.Transformers.DistinctRootEntity).List<Comment>().ToList();

			return comments;
		}

		public List<Comment> CommentsForResponse(int responseId, CommentDirection direction)
		{
			// Fetch-joining the Revisions collection yields one row per revision, so
			// DistinctRootEntity is needed to return each Comment once with its revisions already
			// loaded.
			List<Comment> comments = Session.CreateCriteria<Comment>().Add(
				Restrictions.Eq("Response.Id", responseId)).Add(
				Restrictions.Eq("Direction", direction)).SetFetchMode("User", FetchMode.Join).SetFetchMode("Revisions", FetchMode.Join).SetResultTransformer(NHibernate.Transform.Transformers.DistinctRootEntity).List<Comment>().ToList();
			return comments;
		}

		public List<CommentRevision> CommentRevisions(int commentId)
		{
			// Revisions come back newest first by Timestamp.
			List<CommentRevision> revisions = Session.CreateCriteria<CommentRevision>().Add(
				Restrictions.Eq("Comment.Id", commentId)).AddOrder(Order.Desc("Timestamp")).List<CommentRevision>().ToList();

			return revisions;
		}
	}
}
